/// <summary>
/// Bridges managed implementations of several DirectWrite-style COM interfaces to native callers.
/// Each Impl class gives the interop layer, through IIUnknownInterfaceType, an interface ID and a
/// pointer to the static Vtable of its matching Vftbl interface, so managed objects can be exposed
/// as COM pointers. Native code calls through that table into the static UnmanagedCallersOnly ABI_
/// methods. Each of these recovers the managed object from the ComInterfaceDispatch pointer, calls
/// the managed method of the same name, and turns any exception into an HRESULT, because an
/// exception must not escape an UnmanagedCallersOnly method.
/// </summary>
internal class IDWriteFactoryImpl : global::System.Runtime.InteropServices.Marshalling.IIUnknownInterfaceType
{
    /// <summary>
    /// Returns the address of the Vftbl's static Vtable field, viewed as an array of function
    /// pointers; the pointer stays valid only because that field is pinned at a fixed address.
    /// </summary>
    public static unsafe void** ManagedVirtualMethodTable
    {
        get
        {
            return (void**)global::System.Runtime.CompilerServices.Unsafe.AsPointer<IDWriteFactoryVtable>(in IDWriteFactoryVftbl.Vtable);
        }
    }
    /// <summary>
    /// The 16 bytes go through the Guid(byte[]) constructor, which reads the first three GUID
    /// fields little-endian, so this array is not the GUID's printed hex order.
    /// </summary>
    public static global::System.Guid Iid { get; } = new(new byte[16]{ 90, 238, 89, 184, 56, 216, 91, 75, 162, 232, 26, 220, 125, 147, 219, 72 });
}
internal class IDWriteFontCollectionImpl : global::System.Runtime.InteropServices.Marshalling.IIUnknownInterfaceType
{
    public static unsafe void** ManagedVirtualMethodTable
    {
        get
        {
            // Taken with `in`, so no copy of the table is made; the pointer aims at the static
            // field itself.
            return (void**)global::System.Runtime.CompilerServices.Unsafe.AsPointer<IDWriteFontCollectionVtable>(in IDWriteFontCollectionVftbl.Vtable);
        }
    }
    public static global::System.Guid Iid { get; } = new(new byte[16]{ 2, 238, 76, 168, 234, 62, 238, 78, 168, 39, 135, 193, 160, 42, 15, 204 });
}

/// <summary>
/// Lets the runtime use this interface's members for objects that are cast to IDWriteFontCollection
/// dynamically rather than implementing it directly.
/// </summary>
[global::System.Runtime.InteropServices.DynamicInterfaceCastableImplementation]
internal unsafe interface IDWriteFontCollectionVftbl : global::QuareFen.Windows.Text.IDWriteFontCollection
{
    /// <summary>
    /// Keeps the static field at one address for the process lifetime, so the raw pointer handed
    /// out by ManagedVirtualMethodTable does not move with the garbage collector.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    public static readonly IDWriteFontCollectionVtable Vtable;
    /// <summary>
    /// Native entry point using the C++ member-function calling convention; __this_native is the
    /// interface pointer the native caller used.
    /// </summary>
    [global::System.Runtime.InteropServices.UnmanagedCallersOnly(CallConvs = [typeof(global::System.Runtime.CompilerServices.CallConvMemberFunction)])]
    internal static uint ABI_GetFontFamilyCount(global::System.Runtime.InteropServices.ComWrappers.ComInterfaceDispatch* __this_native)
    {
        uint result = default;
        try
        {
            // GetInstance maps the dispatch pointer back to the managed object that ComWrappers
            // wrapped, then the count is returned as is.
            result = global::System.Runtime.InteropServices.ComWrappers.ComInterfaceDispatch.GetInstance<global::QuareFen.Windows.Text.IDWriteFontCollection>(__this_native).GetFontFamilyCount();
        }
        catch (global::System.Exception e)
        {
            // On failure the converted HRESULT is returned in place of the count, reinterpreted as
            // a uint.
            result = global::System.Runtime.InteropServices.Marshalling.ExceptionAsHResultMarshaller<uint>.ConvertToUnmanaged(e);
        }
        return result;
    }
}
internal class IDWriteFontListImpl : global::System.Runtime.InteropServices.Marshalling.IIUnknownInterfaceType
{
    public static unsafe void** ManagedVirtualMethodTable
    {
        get
        {
            return (void**)global::System.Runtime.CompilerServices.Unsafe.AsPointer<IDWriteFontListVtable>(in IDWriteFontListVftbl.Vtable);
        }
    }
    public static global::System.Guid Iid { get; } = new(new byte[16]{ 56, 132, 13, 26, 151, 29, 193, 78, 174, 249, 162, 251, 134, 237, 106, 203 });
}

[global::System.Runtime.InteropServices.DynamicInterfaceCastableImplementation]
internal unsafe interface IDWriteFontListVftbl : global::QuareFen.Windows.Text.IDWriteFontList
{
    /// <summary>
    /// Same pinning as the other Vtable fields, so ManagedVirtualMethodTable in IDWriteFontListImpl
    /// can return its raw address.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    public static readonly IDWriteFontListVtable Vtable;
    [global::System.Runtime.InteropServices.UnmanagedCallersOnly(CallConvs = [typeof(global::System.Runtime.CompilerServices.CallConvMemberFunction)])]
    internal static uint ABI_GetFontCount(global::System.Runtime.InteropServices.ComWrappers.ComInterfaceDispatch* __this_native)
    {
        uint result = default;
        try
        {
            // A successful call returns the managed count directly to the native caller.
            result = global::System.Runtime.InteropServices.ComWrappers.ComInterfaceDispatch.GetInstance<global::QuareFen.Windows.Text.IDWriteFontList>(__this_native).GetFontCount();
        }
        catch (global::System.Exception e)
        {
            result = global::System.Runtime.InteropServices.Marshalling.ExceptionAsHResultMarshaller<uint>.ConvertToUnmanaged(e);
        }
        return result;
    }
}
internal class IDWriteFontFamilyImpl : global::System.Runtime.InteropServices.Marshalling.IIUnknownInterfaceType
{
    public static unsafe void** ManagedVirtualMethodTable
    {
        get
        {
            return (void**)global::System.Runtime.CompilerServices.Unsafe.AsPointer<IDWriteFontFamilyVtable>(in IDWriteFontFamilyVftbl.Vtable);
        }
    }
    public static global::System.Guid Iid { get; } = new(new byte[16]{ 239, 216, 32, 218, 42, 129, 67, 76, 152, 2, 98, 236, 74, 189, 122, 221 });
}

[global::System.Runtime.InteropServices.DynamicInterfaceCastableImplementation]
internal unsafe interface IDWriteFontFamilyVftbl : global::QuareFen.Windows.Text.IDWriteFontFamily, global::QuareFen.Windows.Text.IDWriteFontList
{
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    public static readonly IDWriteFontFamilyVtable Vtable;
    /// <summary>
    /// These explicit IDWriteFontList members are not dispatched through this type; any call that
    /// reaches them here throws UnreachableException.
    /// </summary>
    void global::QuareFen.Windows.Text.IDWriteFontList.GetFontCollection(out global::QuareFen.Windows.Text.IDWriteFontCollection fontCollection) => throw new global::System.Diagnostics.UnreachableException();
    uint global::QuareFen.Windows.Text.IDWriteFontList.GetFontCount() => throw new global::System.Diagnostics.UnreachableException();
    void global::QuareFen.Windows.Text.IDWriteFontList.GetFont(uint index, out nint font) => throw new global::System.Diagnostics.UnreachableException();
}
internal class IDWriteLocalizedStringsImpl : global::System.Runtime.InteropServices.Marshalling.IIUnknownInterfaceType
{
    public static unsafe void** ManagedVirtualMethodTable
    {
        get
        {
            return (void**)global::System.Runtime.CompilerServices.Unsafe.AsPointer<IDWriteLocalizedStringsVtable>(in IDWriteLocalizedStringsVftbl.Vtable);
        }
    }
    public static global::System.Guid Iid { get; } = new(new byte[16]{ 9, 98, 37, 8, 154, 9, 52, 75, 184, 109, 194, 43, 17, 14, 119, 113 });
}

[global::System.Runtime.InteropServices.DynamicInterfaceCastableImplementation]
internal unsafe interface IDWriteLocalizedStringsVftbl : global::QuareFen.Windows.Text.IDWriteLocalizedStrings
{
    [global::System.Runtime.CompilerServices.FixedAddressValueType]
    public static readonly IDWriteLocalizedStringsVtable Vtable;
    [global::System.Runtime.InteropServices.UnmanagedCallersOnly(CallConvs = [typeof(global::System.Runtime.CompilerServices.CallConvMemberFunction)])]
    internal static uint ABI_GetCount(global::System.Runtime.InteropServices.ComWrappers.ComInterfaceDispatch* __this_native)
    {
        uint result = default;
        try
        {
            // Same pattern as ABI_GetFontFamilyCount: the count is returned directly, and an
            // exception turns into an HRESULT reinterpreted as a uint.
            result = global::System.Runtime.InteropServices.ComWrappers.ComInterfaceDispatch.GetInstance<global::QuareFen.Windows.Text.IDWriteLocalizedStrings>(__this_native).GetCount();
        }
        catch (global::System.Exception e)
        {
            result = global::System.Runtime.InteropServices.Marshalling.ExceptionAsHResultMarshaller<uint>.ConvertToUnmanaged(e);
        }
        return result;
    }
    [global::System.Runtime.InteropServices.UnmanagedCallersOnly(CallConvs = [typeof(global::System.Runtime.CompilerServices.CallConvMemberFunction)])]
    internal static int ABI_GetLocaleName(global::System.Runtime.InteropServices.ComWrappers.ComInterfaceDispatch* __this_native, uint index, char* localeName, uint size)
    {
        int result = default;
        try
        {
            global::System.Runtime.InteropServices.ComWrappers.ComInterfaceDispatch.GetInstance<global::QuareFen.Windows.Text.IDWriteLocalizedStrings>(__this_native).GetLocaleName(index, localeName, size);
            // Returning S_OK (0) signals success, since the managed method returns void.
            result = 0;
        }
        catch (global::System.Exception e)
        {
            // The HRESULT for the exception is returned as a signed int, so failures show as
            // negative values to the native caller.
            result = global::System.Runtime.InteropServices.Marshalling.ExceptionAsHResultMarshaller<int>.ConvertToUnmanaged(e);
        }
        return result;
    }
    [global::System.Runtime.InteropServices.UnmanagedCallersOnly(CallConvs = [typeof(global::System.Runtime.CompilerServices.CallConvMemberFunction)])]
    internal static int ABI_GetString(global::System.Runtime.InteropServices.ComWrappers.ComInterfaceDispatch* __this_native, uint index, char* stringBuffer, uint size)
    {
        int result = default;
        try
        {
            global::System.Runtime.InteropServices.ComWrappers.ComInterfaceDispatch.GetInstance<global::QuareFen.Windows.Text.IDWriteLocalizedStrings>(__this_native).GetString(index, stringBuffer, size);
            // S_OK is set only after GetString returns without throwing.
            result = 0;
        }
        catch (global::System.Exception e)
        {
            result = global::System.Runtime.InteropServices.Marshalling.ExceptionAsHResultMarshaller<int>.ConvertToUnmanaged(e);
        }
        return result;
    }
}
