/*
 * Maps two numeric ids to fixed strings, a double quote and the library name, and returns an empty
 * string for any other id.
 */
namespace LogicNP.EZShellExtensions {
    class StringPool {
        internal static string GetString(int id) {
            switch (id) {
                case 3233:
                    return "\"";
                case 10709:
                    return "EZShellExtensions";
                default:
                    return string.Empty;
            }
        }
    }
}
