/*
 * String constants shared within the namespace, one of them null.
 */
namespace LogicNP.EZShellExtensions {
    class stdafx {
        internal const string BUILD_STR = "Build : 612115";
        internal const string VALUENAME = "ThreadingModel70";
        internal const string CONTNAME = null;
    }
}
