/*
 * Declares an empty internal class with no members or behavior.
 */
namespace LogicNP.EZShellExtensions {
    class InfoTipExtension {
    }
}
