/*
 * Holds registry key paths, each ending in a backslash so a handler or CLSID name can be appended,
 * the marker that precedes a Control Panel item's target in its open command, and two message
 * texts.
 */
namespace LogicNP.EZShellExtensions {
    class EZSE_Resources {
        internal const string REG_CH_HANDLERS = @"Directory\shellex\CopyHookHandlers\";
        internal const string REG_DCM_HANDLERS = @"Directory\Background\shellex\ContextMenuHandlers\";
        internal const string REG_CPL_CP_NAMESPACE = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\";
        internal const string REG_CPL_SHELL_NAMESPACE = @"CLSID\";
        internal const string FMT_EXPORT_ENTRY = ",OpenControlPanelItem \"";
        internal const string ST_StoredLocally = "EZShellExtensionsClasses.dll must be stored in the same folder as LogicNP.EZShellExtensions.dll.";
        internal const string MSG_NAG = "This shell extension was built with an unlicensed copy of EZShellExtensions.";
    }
}
