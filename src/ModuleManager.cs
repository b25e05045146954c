/*
 * Keeps one process-wide list of modules in registration order. It initializes them and then runs
 * a separate pass that registers their settings, raising an event after each module.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ModuleContracts;

public class ModuleManager
{
    private static ModuleManager _instance;
    public static ModuleManager Instance => _instance ??= new ModuleManager();
    
    private readonly List<IFormModule> _modules = new List<IFormModule>();

    private ModuleManager() { }

    public void RegisterModule(IFormModule formModule)
    {
        // Contains uses equality, so registering the same module twice has no effect.
        if (!_modules.Contains(formModule))
        {
            _modules.Add(formModule);
        }
    }

    public void InitializeModules(ModuleConfiguration config)
    {
        // If one Init throws, the exception propagates and later modules are left uninitialized.
        foreach (var module in _modules)
        {
            module.Init(config);
            OnModuleSettingsInitialized?.Invoke(module);
        }
    }

    public void RegisterAllModuleSettings(ISettingsView settingsView)
    {
        foreach (var module in _modules)
        {
            module.RegisterSettings(settingsView);
            OnModuleSettingsRegistered?.Invoke(module);
        }
        // Raised once after the loop, even when no modules are registered.
        OnAllModuleSettingsRegistered?.Invoke();
    }

    public event Action<IFormModule> OnModuleSettingsRegistered;
    public event Action<IFormModule> OnModuleSettingsInitialized;
    public event Action OnAllModuleSettingsRegistered;
}
