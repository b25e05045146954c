/*
 * Names the module kinds, plus the actions and states that are joined into module event names.
 */
namespace ModuleContracts
{
    public enum ModuleType
    {
        /// <summary>
        /// 功能模块，
        /// </summary>
        Functional,

        /// <summary>
        /// 监控模块，
        /// </summary>
        Monitor,

        /// <summary>
        /// 插件模块，
        /// </summary>
        Plugin
    }

    /// <summary>
    /// Member names appear verbatim in event names, so renaming one changes the events that
    /// subscribers must match.
    /// </summary>
    public enum ModuleAction
    {
        Init,
        UnLoad,
        Disabled,
        Enabled
    }

    public enum ModuleActionState
    {
        Ready,
        Processing,
        Succeed,
        Failed
    }
}
