/*
 * Wires two sample modules into the module manager and shows their settings pages in a window.
 * Main subscribes console handlers to each module's Init events on the global event center, builds
 * a configuration, then registers and initializes the modules before it creates the form. Settings
 * are registered only after that, so a page can read a value another module exposed during
 * InitTables, as the chart page does with the alarm limit.
 */
using System;
using System.Windows.Forms;
using Core;
using Data.SqlSugar;
using ModuleContracts;
using NLog;
using NLog.Config;
using NLog.Targets;
using WinForm.Core.Menu;

namespace ModuleContracts.Example;

/// <summary>
/// Plays the application's part: configures the modules, initializes them and shows their settings.
/// </summary>
public static class Program
{
    [STAThread]
    public static void Main()
    {
        var logging = new LoggingConfiguration();
        logging.AddRuleForAllLevels(new ConsoleTarget { Layout = "${level}: ${message}" });
        LogManager.Configuration = logging;

        var lifecycles = new Func<ModuleAction, ModuleActionState, string>[] { AlarmModule.Instance.GenEventName, ChartModule.Instance.GenEventName };
        foreach (var generate in lifecycles)
        {
            // Every state of Init needs its own subscription, because the center matches event
            // names exactly and has no wildcard for the state part.
            foreach (ModuleActionState state in Enum.GetValues(typeof(ModuleActionState)))
            {
                var name = generate(ModuleAction.Init, state);
                // A Failed event carries the exception as its argument, so its message is
                // appended; any other argument adds nothing to the line.
                EventCenter.Instance.Subscribe(name, args => Console.WriteLine("Event: " + name + (args is Exception e ? " " + e.Message : "")));
            }
        }

        // No event center is given, so Build falls back to EventCenter.Instance, which is why the
        // subscriptions above see the modules' events; leaving out the database or the menu
        // manager makes Build throw ArgumentNullException.
        var config = new ModuleConfigurationBuilder().WithDatabase(new Sugar()).WithMenuManager(new MenuManager()).Build();
        var manager = ModuleManager.Instance;
        manager.OnModuleSettingsInitialized += m => Console.WriteLine("Initialized: " + m.GetType().Name);
        manager.OnModuleSettingsRegistered += m => Console.WriteLine("Settings registered: " + m.GetType().Name);
        manager.OnAllModuleSettingsRegistered += () => Console.WriteLine("All settings registered");
        manager.RegisterModule(AlarmModule.Instance);
        manager.RegisterModule(ChartModule.Instance);
        // If a module's initialization throws, the manager stops there and rethrows, so Main ends
        // before the window opens.
        manager.InitializeModules(config);

        Application.EnableVisualStyles();
        var settings = new SettingsForm();
        manager.RegisterAllModuleSettings(settings);
        Application.Run(settings);
    }

    public static UserControl Page(string text)
    {
        var page = new UserControl();
        page.Controls.Add(new Label { Text = text, AutoSize = true });
        return page;
    }
}

/// <summary>
/// Raises alarms above a limit, which it shares with the other modules.
/// </summary>
public class AlarmModule : BaseFormModule<AlarmModule>
{
    public override string ModuleName => "Alarm";
    public override ModuleType ModuleType => ModuleType.Functional;

    protected override void InitTables()
    {
        Logger.Info("Alarm: creating the alarm table");
        // Shares the limit 80 under the name AlarmLimit, and ChartModule reads it through
        // AlarmModule.Instance.
        Exposed("AlarmLimit", 80);
    }

    public override void RegisterViews(IMenuManager menuManager) => Logger.Info("Alarm: adding the alarm menu");

    public override void RegisterSettings(ISettingsView settingsView) =>
        settingsView.AddNode("Alarm", Program.Page("Alarm limit: " + GetExposed<int>("AlarmLimit")));
}

/// <summary>
/// Draws the monitored values, with the alarm limit as a line.
/// </summary>
public class ChartModule : BaseFormModule<ChartModule>
{
    public override string ModuleName => "Chart";
    public override ModuleType ModuleType => ModuleType.Monitor;

    protected override void InitTables() => Logger.Info("Chart: creating the sample table");

    public override void RegisterViews(IMenuManager menuManager) => Logger.Info("Chart: adding the chart menu");

    public override void RegisterSettings(ISettingsView settingsView) =>
        settingsView.AddNode("Chart", Program.Page("Limit line at " + AlarmModule.Instance.GetExposed<int>("AlarmLimit")), 0);
}

/// <summary>
/// The application's menu manager; the modules here add no menu item to it.
/// </summary>
public class MenuManager : IMenuManager
{
}

/// <summary>
/// The settings window: a tree of the modules' pages, and the selected page beside it.
/// </summary>
public class SettingsForm : Form, ISettingsView
{
    private readonly TreeView _tree = new TreeView { Dock = DockStyle.Left };
    private readonly Panel _page = new Panel { Dock = DockStyle.Fill };

    public SettingsForm()
    {
        Text = "Settings";
        // The fill panel is added before the left-docked tree because later-added controls dock
        // first, so the tree takes the left edge and the page fills the rest.
        Controls.Add(_page);
        Controls.Add(_tree);
        _tree.AfterSelect += (sender, e) =>
        {
            // Clearing first keeps only the selected node's page; a node whose Tag holds no
            // control leaves the page empty.
            _page.Controls.Clear();
            if (e.Node.Tag is Control control) _page.Controls.Add(control);
        };
    }

    public TreeNode AddNode(string title, UserControl? control, int index = -1)
    {
        var node = new TreeNode(title) { Tag = control };
        if (index == -1) _tree.Nodes.Add(node);
        else _tree.Nodes.Insert(index, node);
        return node;
    }
}
