using WinForm.Core.Menu;




namespace ModuleContracts;

/// <summary>
/// ModuleManager calls Init and RegisterSettings in separate passes, and the caller decides their
/// order.
/// </summary>
public interface IFormModule
{
    /// <summary>
    /// 模块初始化方法，用于注册配置和创建界面
    /// </summary>
    void Init(ModuleConfiguration config);

    /// <summary>
    /// 注册模块配置组件
    /// </summary>
    void RegisterSettings(ISettingsView settingsView);

    /// <summary>
    /// 注册窗体界面（如菜单）
    /// 调用时机：InitTables之后
    /// </summary>
    void RegisterViews(IMenuManager menuManager);
}
