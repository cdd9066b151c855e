using System;
using System.IO;
using System.Reflection;

namespace LogicNP.EZShellExtensions {
    class PropertySheetExtension {
        // The VCCLI2 folder beside LogicNP.EZShellExtensions.dll, or String.Empty when there is none.
        internal static string GetVCCLI2FolderPath() {
            // The path comes from the executing assembly's location, not the working directory.
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "VCCLI2");
            return Directory.Exists(path) ? path : String.Empty;
        }
    }
}
