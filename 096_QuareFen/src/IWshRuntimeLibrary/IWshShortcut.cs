/*
 * A COM interop view of a Windows Script Host shortcut object. It declares only FullName,
 * IconLocation, TargetPath, WorkingDirectory and Save, each bound to its dispatch ID. The _VtblGap
 * members hold the places of the vtable slots in between, so each declared member still lands on
 * its real slot.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary;
#pragma warning disable CS9074, SYSLIB1096

/// <summary>
/// TypeIdentifier lets this embedded copy of the interface be matched with other copies by its GUID
/// rather than by assembly.
/// </summary>
[ComImport]
[DefaultMember("FullName")]
[Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
[TypeIdentifier]
public interface IWshShortcut
{
    [DispId(0)]
    string FullName
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0)]
        get;
    }

    /// <summary>
    /// The name tells the runtime to leave six vtable slots unused, which keeps IconLocation on the
    /// slot the COM object expects.
    /// </summary>
    void _VtblGap1_6(); // skip 6 properties

    [DispId(1003)]
    string IconLocation
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1003)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1003)]
        [param: In]
        [param: MarshalAs(UnmanagedType.BStr)]
        set;
    }

    /// <summary>
    /// Skips one slot, so TargetPath's accessors follow the slot in between.
    /// </summary>
    void _VtblGap2_1(); // skip 1 properties

    [DispId(1005)]
    string TargetPath
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1005)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1005)]
        [param: In]
        [param: MarshalAs(UnmanagedType.BStr)]
        set;
    }

    /// <summary>
    /// Skips two slots ahead of WorkingDirectory.
    /// </summary>
    void _VtblGap3_2(); // skip 2 properties

    [DispId(1007)]
    string WorkingDirectory
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1007)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1007)]
        [param: In]
        [param: MarshalAs(UnmanagedType.BStr)]
        set;
    }

    /// <summary>
    /// Skips one slot between WorkingDirectory's setter and Save.
    /// </summary>
    void _VtblGap4_1();

    /// <summary>
    /// Values assigned through the setters above are written out only when Save is called.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(2001)]
    void Save();
}
