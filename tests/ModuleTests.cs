/*
 * Checks the module contracts: the configuration builder's defaults and required services, the
 * order in which ModuleManager initializes modules and registers their settings, values that
 * modules share by name, and event delivery by exact name. Test modules, the manager's events and
 * the given event center all append to the static Calls list, so each test compares one ordered
 * trace. Each test gets its own manager and an NLog memory target, while the module singletons and
 * GivenEvents live for the whole run, which is why tests do not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Core;
using Data.SqlSugar;
using NLog;
using NLog.Config;
using NLog.Targets;
using WinForm.Core.Menu;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ModuleContracts.Tests;

public class ModuleTests
{
    /// <summary>What the modules, the manager and the event center did, in order, in one test.</summary>
    private static readonly List<string> Calls = new List<string>();

    /// <summary>The event center the test config is given, not the global one.</summary>
    private static readonly IEventCenter GivenEvents = (IEventCenter)Activator.CreateInstance(typeof(EventCenter), true);

    /// <summary>
    /// Each module type subscribes to its own Init events in its constructor; since Instance yields
    /// one object per type, those subscriptions are made once for the whole run, so each event adds
    /// one entry to Calls.
    /// </summary>
    private abstract class RecordingModule<T> : BaseFormModule<T> where T : RecordingModule<T>, new()
    {
        protected RecordingModule()
        {
            foreach (ModuleActionState state in Enum.GetValues(typeof(ModuleActionState)))
            {
                var name = GenEventName(ModuleAction.Init, state);
                // A Failed event carries the exception, giving entries such as
                // module.BrokenModule.Init.Failed:no table.
                GivenEvents.Subscribe(name, args => Calls.Add(name + (args is Exception e ? ":" + e.Message : "")));
            }
        }

        public override string ModuleName => typeof(T).Name;
        public override ModuleType ModuleType => ModuleType.Functional;
        protected override void InitTables() => Calls.Add(ModuleName + ".InitTables");
        /// <summary>
        /// Records True only when the manager passes the same menu manager object that the test
        /// config holds.
        /// </summary>
        public override void RegisterViews(IMenuManager menuManager) => Calls.Add(ModuleName + ".RegisterViews:" + (menuManager == Menu));
        /// <summary>
        /// A null page is enough here, because the settings view only records the title.
        /// </summary>
        public override void RegisterSettings(ISettingsView settingsView) => settingsView.AddNode(ModuleName, null);
        public void Share(string name, object value) => Exposed(name, value);
    }

    private class FirstModule : RecordingModule<FirstModule> { }
    private class SecondModule : RecordingModule<SecondModule> { }
    private class BrokenModule : RecordingModule<BrokenModule>
    {
        /// <summary>
        /// Throws from InitTables so that the Failed path can be traced.
        /// </summary>
        protected override void InitTables() => throw new InvalidOperationException("no table");
    }

    private class MenuManager : IMenuManager { }

    private class SettingsView : ISettingsView
    {
        public TreeNode AddNode(string title, UserControl? control, int index = -1)
        {
            Calls.Add("AddNode:" + title);
            return new TreeNode(title);
        }
    }

    private static readonly IMenuManager Menu = new MenuManager();
    private readonly MemoryTarget _log = new MemoryTarget { Layout = "${level}: ${message}" };
    /// <summary>
    /// A fresh manager for each test, made through the non-public constructor, keeps registrations
    /// from earlier tests out; ModuleManager.Instance is never used here.
    /// </summary>
    private readonly ModuleManager _manager = (ModuleManager)Activator.CreateInstance(typeof(ModuleManager), true);
    private readonly ModuleConfiguration _config;

    public ModuleTests()
    {
        // Calls is static and shared, so it is emptied before each test.
        Calls.Clear();
        var factory = new LogFactory();
        var logging = new LoggingConfiguration(factory);
        logging.AddRuleForAllLevels(_log);
        factory.Configuration = logging;
        // Giving the test logger and GivenEvents routes the manager's log lines into _log and the
        // modules' Init events into Calls, away from the global EventCenter.
        _config = new ModuleConfigurationBuilder().WithDatabase(new Sugar()).WithMenuManager(Menu)
            .WithLogger(factory.GetLogger("test")).WithEventCenter(GivenEvents).Build();
        _manager.OnModuleSettingsInitialized += m => Calls.Add("Initialized:" + m.GetType().Name);
        _manager.OnModuleSettingsRegistered += m => Calls.Add("Registered:" + m.GetType().Name);
        _manager.OnAllModuleSettingsRegistered += () => Calls.Add("AllRegistered");
    }

    [Fact]
    public void Build_KeepsGivenServicesAndFallsBackToDefaults()
    {
        var sugar = new Sugar();
        var defaults = new ModuleConfigurationBuilder().WithDatabase(sugar).WithMenuManager(Menu).Build();
        Assert.Same(sugar, defaults.Sugar);
        Assert.Same(Menu, defaults.MenuManager);
        // Without WithLogger and WithEventCenter, Build supplies an NLog Logger and the global
        // EventCenter.Instance.
        Assert.IsType<Logger>(defaults.Logger);
        Assert.Same(EventCenter.Instance, defaults.EventCenter);

        var logger = LogManager.GetLogger("given");
        var given = new ModuleConfigurationBuilder().WithDatabase(sugar).WithMenuManager(Menu)
            .WithLogger(logger).WithEventCenter(GivenEvents).Build();
        Assert.Same(logger, given.Logger);
        Assert.Same(GivenEvents, given.EventCenter);
    }

    [Fact]
    public void Build_WithoutDatabaseOrMenuManager_Throws()
    {
        Assert.Throws<ArgumentNullException>(() => new ModuleConfigurationBuilder().WithMenuManager(Menu).Build());
        Assert.Throws<ArgumentNullException>(() => new ModuleConfigurationBuilder().WithDatabase(new Sugar()).Build());
    }

    [Fact]
    public void InitializeModules_InitsEachModuleOnceInRegistrationOrder()
    {
        _manager.RegisterModule(FirstModule.Instance);
        _manager.RegisterModule(SecondModule.Instance);
        // Registering FirstModule a second time must not initialize it twice, as the expected
        // trace shows.
        _manager.RegisterModule(FirstModule.Instance);

        _manager.InitializeModules(_config);

        // For each module, Ready is published, InitTables and RegisterViews run, Succeed is
        // published, and then OnModuleSettingsInitialized fires, all before the next module
        // starts.
        Assert.Equal(new[]
        {
            "module.FirstModule.Init.Ready", "FirstModule.InitTables", "FirstModule.RegisterViews:True",
            "module.FirstModule.Init.Succeed", "Initialized:FirstModule",
            "module.SecondModule.Init.Ready", "SecondModule.InitTables", "SecondModule.RegisterViews:True",
            "module.SecondModule.Init.Succeed", "Initialized:SecondModule",
        }, Calls);
        Assert.Equal(new[]
        {
            "Info: Initializing module: FirstModule", "Info: Module FirstModule initialized successfully",
            "Info: Initializing module: SecondModule", "Info: Module SecondModule initialized successfully",
        }, _log.Logs);
    }

    [Fact]
    public void InitializeModules_StopsAtAModuleThatFails()
    {
        _manager.RegisterModule(BrokenModule.Instance);
        _manager.RegisterModule(SecondModule.Instance);

        var error = Assert.Throws<InvalidOperationException>(() => _manager.InitializeModules(_config));

        Assert.Equal("no table", error.Message);
        // Nothing from SecondModule appears: the manager publishes Failed with the exception, logs
        // an error and rethrows without reaching later modules.
        Assert.Equal(new[] { "module.BrokenModule.Init.Ready", "module.BrokenModule.Init.Failed:no table" }, Calls);
        Assert.Equal(new[] { "Info: Initializing module: BrokenModule", "Error: Failed to initialize module BrokenModule" }, _log.Logs);
    }

    [Fact]
    public void RegisterAllModuleSettings_RegistersEachModuleThenFiresAllRegisteredOnce()
    {
        _manager.RegisterAllModuleSettings(new SettingsView());
        // With no modules registered, only the all-registered event fires.
        Assert.Equal(new[] { "AllRegistered" }, Calls);

        Calls.Clear();
        _manager.RegisterModule(FirstModule.Instance);
        _manager.RegisterModule(SecondModule.Instance);
        _manager.RegisterAllModuleSettings(new SettingsView());
        Assert.Equal(new[]
        {
            "AddNode:FirstModule", "Registered:FirstModule", "AddNode:SecondModule", "Registered:SecondModule", "AllRegistered",
        }, Calls);
    }

    [Fact]
    public void Instance_IsOnePerModuleType()
    {
        Assert.Same(FirstModule.Instance, FirstModule.Instance);
    }

    [Fact]
    public void GetExposed_ReadsSharedValuesByName()
    {
        FirstModule.Instance.Share("count", 3);

        Assert.Equal(3, FirstModule.Instance.GetExposed<int>("count"));
        Assert.Null(FirstModule.Instance.GetExposed<string>("missing"));
        // GetExposed casts the stored value instead of converting it, so reading an int as a
        // string throws.
        Assert.Throws<InvalidCastException>(() => FirstModule.Instance.GetExposed<string>("count"));
    }

    [Fact]
    public void Publish_ReachesEveryHandlerOfExactlyThatName()
    {
        var name = SecondModule.Instance.GenEventName(ModuleAction.UnLoad, ModuleActionState.Processing);
        Assert.Equal("module.SecondModule.UnLoad.Processing", name);

        EventCenter.Instance.Subscribe(name, args => Calls.Add("first:" + args));
        EventCenter.Instance.Subscribe(name, args => Calls.Add("second:" + args));
        // A subscription to a prefix must not match, and publishing Failed reaches no handler
        // because nothing subscribed to that exact name.
        EventCenter.Instance.Subscribe("module.SecondModule.UnLoad", args => Calls.Add("prefix:" + args));
        EventCenter.Instance.Publish("module.SecondModule.UnLoad.Failed", 1);
        EventCenter.Instance.Publish(name, 2);

        // Only the two handlers of the exact name run, in the order they subscribed.
        Assert.Equal(new[] { "first:2", "second:2" }, Calls);
    }
}
