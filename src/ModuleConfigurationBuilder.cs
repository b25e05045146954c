/*
 * Collects the four services through chained calls, where each With method overwrites its value
 * and returns the same builder. Build then checks for the required services and fills in defaults
 * for the optional ones.
 */
using System;
using NLog;
using Core;
using Data.SqlSugar;
using WinForm.Core.Menu;

namespace ModuleContracts;

public class ModuleConfigurationBuilder
{
    private Sugar _sugar;
    private NLog.ILogger _logger;
    private IEventCenter _eventCenter;
    private IMenuManager _menuManager;

    public ModuleConfigurationBuilder WithDatabase(Sugar sugar)
    {
        _sugar = sugar;
        return this;
    }

    public ModuleConfigurationBuilder WithLogger(NLog.ILogger logger)
    {
        _logger = logger;
        return this;
    }

    public ModuleConfigurationBuilder WithEventCenter(IEventCenter eventCenter)
    {
        _eventCenter = eventCenter;
        return this;
    }

    public ModuleConfigurationBuilder WithMenuManager(IMenuManager menuManager)
    {
        _menuManager = menuManager;
        return this;
    }

    public ModuleConfiguration Build()
    {
        // The database and the menu manager are required and cause ArgumentNullException. The
        // logger defaults to one named after this builder class, and the event center defaults to
        // the shared Core.EventCenter.Instance.
        if (_sugar == null) throw new ArgumentNullException(nameof(_sugar));
        if (_logger == null) _logger = LogManager.GetCurrentClassLogger();
        if (_eventCenter == null) _eventCenter = Core.EventCenter.Instance;
        if (_menuManager == null) throw new ArgumentNullException(nameof(_menuManager));

        return new ModuleConfiguration(_sugar, _logger, _eventCenter, _menuManager);
    }
}
