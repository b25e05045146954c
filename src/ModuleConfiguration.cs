/*
 * Holds the database object, logger, event center and menu manager that are handed to each
 * module's Init; the get-only properties are set once in the constructor.
 */
using Core;
using Data.SqlSugar;
using NLog;
using WinForm.Core.Menu;

namespace ModuleContracts;

public class ModuleConfiguration
{
    public Sugar Sugar { get; }
    public NLog.ILogger Logger { get; }
    public IEventCenter EventCenter { get; } 
    public IMenuManager MenuManager { get; } 

    public ModuleConfiguration(Sugar sugar,  NLog.ILogger logger, IEventCenter eventCenter, IMenuManager menuManager)
    {
        Sugar = sugar;
        Logger = logger;
        EventCenter = eventCenter;
        MenuManager = menuManager;
    }
}
