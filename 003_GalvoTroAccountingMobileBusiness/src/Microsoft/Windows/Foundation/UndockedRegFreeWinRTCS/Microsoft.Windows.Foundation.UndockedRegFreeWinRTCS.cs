/*
 * Binds one native entry point from Microsoft.WindowsAppRuntime.dll, matched by its exact name
 * with Unicode marshalling, and returns its int result.
 */
using System.Runtime.InteropServices;

#pragma warning disable
namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    static class NativeMethods
    {
        [DllImport("Microsoft.WindowsAppRuntime.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        internal static extern int WindowsAppRuntime_EnsureIsLoaded();
    }
}
#pragma warning restore
