/*
 * Declares an embedded COM interop view of the Windows Script Host shortcut object. Callers set
 * Arguments, IconLocation and TargetPath on it, then call Save to write the shortcut file. Setting
 * a property alone does not write anything.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary;

/// <summary>
/// DefaultMember makes FullName the default member. TypeIdentifier marks this as an embedded type,
/// matched to the real COM interface by its Guid.
/// </summary>
[ComImport]
[Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
[DefaultMember("FullName")]
[TypeIdentifier]
public interface IWshShortcut
{
    [DispId(0)]
    string FullName
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    [DispId(1000)]
    string Arguments
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1000)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [DispId(1000)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [param: MarshalAs(UnmanagedType.BStr)]
        [param: In]
        set;
    }

    /// <summary>
    /// Reserves four vtable slots so that IconLocation keeps its slot offset. Removing or
    /// reordering these gaps would shift every later call to the wrong COM method.
    /// </summary>
    [SpecialName]
    void _VtblGap1_4();

    [DispId(1003)]
    string IconLocation
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1003)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [DispId(1003)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [param: MarshalAs(UnmanagedType.BStr)]
        [param: In]
        set;
    }

    [SpecialName]
    void _VtblGap2_1();

    [DispId(1005)]
    string TargetPath
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1005)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [DispId(1005)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [param: MarshalAs(UnmanagedType.BStr)]
        [param: In]
        set;
    }

    [SpecialName]
    void _VtblGap3_5();

    /// <summary>
    /// Persists the shortcut, using DispId 2001.
    /// </summary>
    [DispId(2001)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Save();
}
