/*
 * Gives each concrete module one lazily created shared instance, a name-to-value store that other
 * code can read, and a fixed start-up sequence. Init copies the services from the configuration
 * and publishes a Ready event. It then builds tables, registers views and publishes Succeed. On
 * any exception it logs, publishes Failed with the exception and rethrows. Init does not call
 * RegisterSettings; that runs as a separate pass.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Core;
using Data.SqlSugar;
using NLog;
using WinForm.Core.Menu;


namespace ModuleContracts;

public abstract class BaseFormModule<T> : IFormModule where T : BaseFormModule<T>, new()
{
    /// <summary>
    /// A static field in a generic class is separate for each closed type, so every subclass T
    /// keeps its own instance.
    /// </summary>
    private static T _instance;
    protected Dictionary<string, object> ExposedValues = new Dictionary<string, object>();
    public abstract string ModuleName { get; }
    public abstract ModuleType ModuleType { get; }
    protected abstract void InitTables();


    public abstract void RegisterSettings(ISettingsView settingsView);
    public abstract void RegisterViews(IMenuManager menuManager);

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (typeof(T))
                {
                    // The second check inside the lock stops two threads that both saw null from
                    // each creating an instance.
                    if (_instance == null)
                    {
                        _instance = new T();
                    }
                }
            }

            return _instance;
        }
    }

    protected void Exposed(string name, object value)
    {
        ExposedValues[name] = value;
    }

    public TValue GetExposed<TValue>(string name)
    {
        if (ExposedValues.TryGetValue(name, out var value))
        {
            // The cast throws InvalidCastException when the stored value is not a TValue; a
            // missing name returns default, such as null or 0.
            return (TValue)value;
        }
        return default(TValue);
    }

    /// <summary>
    /// These services stay null until Init assigns them, so members that use them must not run
    /// before Init.
    /// </summary>
    protected NLog.ILogger Logger { get; private set; }
    protected Core.IEventCenter Events { get; private set; }

    protected Data.SqlSugar.Sugar Sugar { get; private set; }

    protected IMenuManager MenuManager { get; private set; }


    public virtual void Init(ModuleConfiguration config)
    {
        Sugar = config.Sugar;
        Logger = config.Logger;
        Events = config.EventCenter;
        MenuManager = config.MenuManager;
        Logger.Info("Initializing module: " + ModuleName);
        try
        {
            Events.Publish(GenEventName(ModuleAction.Init, ModuleActionState.Ready), null);
            // Tables are created before views are registered, so views can rely on them existing.
            InitTables();
            RegisterViews(MenuManager);
            Logger.Info("Module " + ModuleName + " initialized successfully");

            Events.Publish(GenEventName(ModuleAction.Init,ModuleActionState.Succeed),
                null);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to initialize module " + ModuleName);
            Events.Publish(GenEventName(ModuleAction.Init,
                ModuleActionState.Failed), ex);
            // A bare throw keeps the original stack, and the caller's loop over modules stops
            // here.
            throw;
        }
    }

    public string GenEventName(ModuleAction action,ModuleActionState eventState)
    {
        // ModuleName "Orders" with Init and Failed gives "module.Orders.Init.Failed", because the
        // enum values format as their member names.
        return $"module.{ModuleName}.{action}.{eventState}";
    }
}
