namespace WinForm.Core.Menu;

/// <summary>
/// The application's menu manager, implemented by the caller and handed to each module's
/// RegisterViews.
/// </summary>
public interface IMenuManager
{
}
