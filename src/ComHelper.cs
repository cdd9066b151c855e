// The licence check. A licence key is verified with the maker's key, which this
// library does not hold, so no key can be verified here and every check refuses.
namespace LogicNP.EZShellExtensions {
    class ComHelper {
        /// <summary>
        /// The arguments are not read; the result is the same for any of them.
        /// </summary>
        internal static bool IsLicensed(object instance, int feature) {
            return false;
        }
    }
}
