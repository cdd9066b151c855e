/*
 * Launch options matching Win32 SEE_MASK_ values.
 */
namespace LogicNP.EZShellExtensions
{
	public enum ShellExecuteHookFlags
	{
		ClassName = 0x00000001,
		/// <summary>
		/// Includes the ClassName bit, as InvokeIdList includes IdList; test with (mask &amp;
		/// value) == value.
		/// </summary>
		ClassKey = 0x00000003,
		IdList = 0x00000004,
		InvokeIdList = 0x0000000C,
		Icon = 0x00000010,
		HotKey = 0x00000020,
		NoCloseProcess = 0x00000040,
		ConnectNetDrv = 0x00000080,
		DdeWait = 0x00000100,
		DoEnvSubst = 0x00000200,
		NoUI = 0x00000400,
		Unicode = 0x00004000,
		NoConsole = 0x00008000,
		AsynOK = 0x00100000,
		hMonitor = 0x00200000
	}
}
