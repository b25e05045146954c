using System.Windows.Forms;



namespace ModuleContracts;
/// <summary>
/// 用于抽象配置窗体的功能，避免对具体实现类的依赖。
/// </summary>
public interface ISettingsView
{
    /// <summary>
    /// 添加配置节点及其对应的控件。
    /// </summary>
    /// <param name="title">配置节点的标题。</param>
    /// <param name="control">关联的用户控件。</param>
    /// <returns>新创建的树节点。</returns>
    TreeNode AddNode(string title, UserControl? control, int index = -1);
}
