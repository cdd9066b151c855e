/*
 * Plain data holders with public fields and no methods, so nothing here checks, fills or links the
 * values.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices.ComTypes;


namespace LogicNP.EZShellExtensions
{
    /// <summary>
    /// Fields are not initialized, so the strings start as null and the ints as zero until a caller
    /// sets them.
    /// </summary>
    public class DSDISPLAYSPECOPTIONS
    {

        public int dwFlags;
        public String attribPrefix;
        public String userName;
        public String password;
        public String server;
        public String serverConfigPath;
    }

    public class DSOBJECT
    {
        public int dwFlags;
        public int dwProviderFlags;
        public String name;
        public String className;
    }
}
