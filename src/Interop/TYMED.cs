namespace LogicNP.EZShellExtensions.Interop
{
	public enum TYMED
	{
		TYMED_HGLOBAL = 1,
		TYMED_FILE = 2,
		TYMED_ISTREAM = 4,
		TYMED_ISTORAGE = 8,
		TYMED_GDI = unchecked((int)0x00000010),
		TYMED_MFPICT = unchecked((int)0x00000020),
		TYMED_ENHMF = unchecked((int)0x00000040),
		TYMED_NULL = 0
	}
}
