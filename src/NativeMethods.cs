using System;
using System.Runtime.InteropServices;

namespace App.Runtime;

/// <summary>
/// Declarations of the user32 functions for the global hooks and for window activation.
/// </summary>
internal static class NativeMethods
{
    /// <summary>
    /// Native code calls this through the hook; the instance must be kept reachable while the hook
    /// is installed.
    /// </summary>
    internal delegate IntPtr HookProcedure(int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", SetLastError = true)]
    internal static extern IntPtr SetWindowsHookEx(int idHook, HookProcedure procedure, IntPtr module, uint threadId);

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool UnhookWindowsHookEx(IntPtr hook);

    [DllImport("user32.dll")]
    internal static extern IntPtr CallNextHookEx(IntPtr hook, int nCode, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Converts a copy of the point from physical to logical coordinates of the desktop; the point
    /// is passed by value, so the caller's point is left as it is.
    /// </summary>
    internal static void PhysicalToLogicalPoint(PointInt point)
    {
        PhysicalToLogicalPoint(IntPtr.Zero, ref point);
    }

    [DllImport("user32.dll")]
    internal static extern uint GetWindowThreadProcessId(IntPtr window, IntPtr processId);

    [DllImport("user32.dll")]
    internal static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool AttachThreadInput(uint attachThreadId, uint attachToThreadId, [MarshalAs(UnmanagedType.Bool)] bool attach);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool PhysicalToLogicalPoint(IntPtr window, ref PointInt point);
}

/// <summary>
/// The low-level mouse hook record.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct MouseHookData
{
    public PointInt Point;
    /// <summary>
    /// For a wheel message the high word holds the signed wheel delta.
    /// </summary>
    public uint MouseData;
    public uint Flags;
    public uint Time;
    public UIntPtr ExtraInfo;
}

/// <summary>
/// The low-level keyboard hook record.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct KeyboardHookData
{
    public uint VkCode;
    public uint ScanCode;
    public uint Flags;
    public uint Time;
    public UIntPtr ExtraInfo;
}
