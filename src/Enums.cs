/*
 * Public option and state values for the shell extension API, grouped into one enum per setting.
 * Enums marked Flags are combined with bitwise OR, and the others hold one value at a time.
 */
namespace LogicNP.EZShellExtensions {
    using System;
    using System.Security;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Microsoft.Win32;

    /// <summary>
    /// Values follow declaration order, from Unknown = 0 to RAMDisk = 6, so inserting a member
    /// renumbers every member after it.
    /// </summary>
    public enum DriveType {
        Unknown, NotRootDirectory, Removable, Fixed, Remote, CDROM, RAMDisk
    }

    /// <summary>
    /// None, BrowseDefault and ModeDefault are all zero, so a bitwise test against any of them
    /// always succeeds; test the nonzero members instead.
    /// </summary>
    [Flags]
    public enum BrowseFlags {
        None = 0x0,
        BrowseDefault = 0x0,
        BrowseSameWindow = 0x0001,
        BrowseNewWindow = 0x0002,
        ModeDefault = 0x0000,
        ModeOpen = 0x0010,
        ModeExplore = 0x0020,
        NavigateParent = 0x2000,
        NavigateBack = 0x4000,
        NavigateForward = 0x8000
    }

    [Flags]
    public enum ExecuteMenuItemFlags {
        ShiftKeyDown = 0x10000000,
        ControlKeyDown = 0x40000000,
        DontDisplayUI = 0x0400
    }

    /// <summary>
    /// The numbers are explicit and leave gaps (4, 5, 7), so each member keeps its value regardless
    /// of order.
    /// </summary>
    public enum ControlWindow {
        StatusBar = 1,
        ToolBar = 2,
        Tree = 3,
        InternetBar = 6,
        ProgressBar = 8
    }

    /// <summary>
    /// LargeIcon shares zero with None, so a value without SmallIcon means large; OpenIcon |
    /// SmallIcon gives 3.
    /// </summary>
    public enum GetSystemIconIndexFlags {
        None = 0,
        OpenIcon = 2,
        LargeIcon = 0,
        SmallIcon = 1
    }

    public enum IconExtractMode {
        IconFileAndIndex = 0,
        Icons = 1
    }

    public enum DiskCleanupMode {
        Normal = 0,
        Aggressive = 1
    }

    [Flags]
    [ComVisible(false)]
    public enum ColumnState {
        HasStringData = 0x1,
        HasIntData = 0x2,
        /// <summary>
        /// HasDateData is 0x3, the two low bits together, so a bit test for HasStringData or
        /// HasIntData alone also matches it; compare the low two bits as a value.
        /// </summary>
        HasDateData = 0x3,
        OnByDefault = 0x10,
        Slow = 0x20,
        Extended = 0x40,
        SecondaryUI = 0x80,
        HiddenFromUI = 0x100
    }

    [ComVisible(false)]
    public enum ColumnJustification {
        Left = 0,
        Right = 1,
        Center = 2,
    }

    public enum BrowserHelperObjectType {
        Invisible = 0,
        ToolsMenuItem = 1,
        HelpMenuItem = 2,
        ToolbarButton = 3
    }

    public enum CachingPolicy {
        None,
        FromFileWriteTime,
        Explicit
    }
}
