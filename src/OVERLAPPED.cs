/*
 * Mirrors the Win32 OVERLAPPED record in field order, using pointer-sized nuint and nint.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct OVERLAPPED {
    public nuint Internal;
    public nuint InternalHigh;
    public uint Offset;
    public uint OffsetHigh;
    public nint EventHandle;
}
