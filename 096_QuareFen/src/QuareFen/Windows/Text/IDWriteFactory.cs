/*
 * Declares source-generated COM bindings for part of DirectWrite, enough to enumerate system font
 * families, list fonts and read localized strings. The order of members in each interface must
 * follow the native vtable, because the generated code calls slots by declaration order after
 * IUnknown. Reordering or inserting a member would call the wrong native method.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace QuareFen.Windows.Text;

[GeneratedComInterface]
[Guid("b859ee5a-d838-4b5b-a2e8-1adc7d93db48")]
internal partial interface IDWriteFactory
{
    /// <summary>
    /// checkForUpdates is a native BOOL, so it is typed as int and nonzero means true; without
    /// PreserveSig, a failing HRESULT is thrown as an exception.
    /// </summary>
    void GetSystemFontCollection(out IDWriteFontCollection fontCollection, int checkForUpdates);
}

[GeneratedComInterface]
[Guid("a84cee02-3eea-4eee-a827-87c1a02a0fcc")]
internal partial interface IDWriteFontCollection
{
    /// <summary>
    /// PreserveSig keeps the raw return value, because this method returns a count rather than an
    /// HRESULT.
    /// </summary>
    [PreserveSig]
    uint GetFontFamilyCount();

    void GetFontFamily(uint index, out IDWriteFontFamily fontFamily);
}

[GeneratedComInterface]
[Guid("1a0d8438-1d97-4ec1-aef9-a2fb86ed6acb")]
internal partial interface IDWriteFontList
{
    void GetFontCollection(out IDWriteFontCollection fontCollection);

    [PreserveSig]
    uint GetFontCount();

    /// <summary>
    /// The font comes back as a raw pointer rather than a typed interface, so the caller holds a
    /// COM reference that it has to release itself.
    /// </summary>
    void GetFont(uint index, out nint font);
}

[GeneratedComInterface(StringMarshalling = StringMarshalling.Utf16)]
[Guid("08256209-099a-4b34-b86d-c22b110e7771")]
internal partial interface IDWriteLocalizedStrings
{
    /// <summary>
    /// Returns the number of localized strings directly, so valid indexes run from 0 to count minus
    /// 1.
    /// </summary>
    [PreserveSig]
    uint GetCount();

    /// <summary>
    /// localeName is marshaled as UTF-16 to match the native wide string; exists is a native BOOL,
    /// and the returned index is usable only when exists is nonzero.
    /// </summary>
    void FindLocaleName(string localeName, out uint index, out int exists);

    void GetLocaleNameLength(uint index, out uint length);

    /// <summary>
    /// size counts chars including the terminating null; for a GetLocaleNameLength result of 5,
    /// pass a buffer of 6 chars and a size of 6.
    /// </summary>
    unsafe void GetLocaleName(uint index, char* localeName, uint size);

    void GetStringLength(uint index, out uint length);

    /// <summary>
    /// Same sizing rule as GetLocaleName: the length from GetStringLength plus one for the
    /// terminating null.
    /// </summary>
    unsafe void GetString(uint index, char* stringBuffer, uint size);
}
