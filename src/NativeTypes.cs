using System;
using System.Runtime.InteropServices;

namespace App.Runtime;

/// <summary>
/// The owner window of a handle entry, held as its native window handle.
/// </summary>
internal struct WindowOwner
{
    public IntPtr Handle;
}

/// <summary>
/// A horizontal and a vertical value of a layout, such as an origin or an extent.
/// </summary>
internal struct LayoutMetric
{
    public int Horizontal;
    public int Vertical;
}

/// <summary>
/// The 32-bit status that a COM method declared with PreserveSig returns; zero or above is success.
/// </summary>
internal struct HResult
{
    public int Value;
}

/// <summary>
/// The native property key: the GUID of a property set and the 32-bit id of a property in it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct PropertyKey
{
    public Guid FormatId;
    public uint PropertyId;
}

/// <summary>
/// The native property variant: a type tag, three reserved words and a union of two pointer-sized
/// slots, so it is 16 bytes in a 32-bit process and 24 bytes in a 64-bit one.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal class PropertyValue
{
    public ushort ValueType;
    public ushort Reserved1;
    public ushort Reserved2;
    public ushort Reserved3;
    public IntPtr Value1;
    public IntPtr Value2;
}
