using System;
using System.Runtime.InteropServices;

/// <summary>
/// The kernel32 module handle lookup. It stands in the global namespace, where callers name it
/// global::ModuleHandle so that System.ModuleHandle does not win.
/// </summary>
internal static class ModuleHandle
{
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern IntPtr GetModuleHandle(string moduleName);
}
