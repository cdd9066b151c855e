/*
 * Holds registry key paths under the Controls Folder branch as string constants, each one named
 * after the Control Panel property sheet it identifies. These paths are what callers use to point
 * a property sheet extension at that sheet.
 */
namespace LogicNP.EZShellExtensions {

	public class PropertySheetExtensionTargets
	{
		/// <summary>
		/// Each value is a path with no hive; the hive it belongs to is not part of the string.
		/// </summary>
		public const string DesktopProperties = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Controls Folder\Desk";
		public const string DeviceProperties = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Controls Folder\Device";
		public const string DisplayProperties = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Controls Folder\Display";
		public const string MouseProperties = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Controls Folder\Mouse";
		public const string PowerProperties = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Controls Folder\PowerCfg";
		public const string SystemProperties = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Controls Folder\System";
		public const string InternetOptions = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Controls Folder\Internet";
		public const string KeyboardProperties = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Controls Folder\Keyboard";
	}
}
