/*
 * Lists the names of installed font families through DirectWrite COM interfaces. Resolve calls
 * Collect, which creates a factory, gets the system font collection and reads one localized name
 * per family. Each COM wrapper is released in a finally block, inner objects before outer ones. If
 * anything fails, Resolve returns an empty list. Otherwise it returns the names sorted
 * case-insensitively by the current culture, with duplicates kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace QuareFen.Windows.Text;

public static unsafe partial class InstalledFontFamilies
{
    private const int FactoryTypeShared = 0;
    private static readonly Guid FactoryIid = new("b859ee5a-d838-4b5b-a2e8-1adc7d93db48");
    private static readonly StrategyBasedComWrappers Wrappers = new();

    [LibraryImport("dwrite.dll")]
    private static partial int DWriteCreateFactory(
        int factoryType,
        in Guid iid,
        out void* factory);

    public static IReadOnlyList<string> Resolve()
    {
        List<string> names = new();

        try
        {
            Collect(names);
        }
        catch (Exception)
        {
            // A failure partway through drops any names already collected, and the exception is
            // discarded.
            return Array.Empty<string>();
        }

        names.Sort(StringComparer.CurrentCultureIgnoreCase);
        return names;
    }

    private static void Collect(List<string> families)
    {
        IDWriteFactory factory = CreateFactory();

        try
        {
            factory.GetSystemFontCollection(out IDWriteFontCollection collection, 0);

            try
            {
                uint familyCount = collection.GetFontFamilyCount();

                for (uint index = 0; index < familyCount; index++)
                {
                    collection.GetFontFamily(index, out IDWriteFontFamily family);

                    try
                    {
                        string name = ReadFamilyName(family);
                        // Families whose name is empty or only whitespace are left out.
                        if (!string.IsNullOrWhiteSpace(name))
                        {
                            families.Add(name);
                        }
                    }
                    finally
                    {
                        // Releasing in finally frees the family even when reading its name throws.
                        ReleaseWrapper(family);
                    }
                }
            }
            finally
            {
                ReleaseWrapper(collection);
            }
        }
        finally
        {
            ReleaseWrapper(factory);
        }
    }

    private static IDWriteFactory CreateFactory()
    {
        int hr = DWriteCreateFactory(FactoryTypeShared, in FactoryIid, out void* pFactory);
        // A failing HRESULT becomes an exception here, which Resolve then catches.
        Marshal.ThrowExceptionForHR(hr);

        try
        {
            return (IDWriteFactory)Wrappers.GetOrCreateObjectForComInstance(
                (nint)pFactory, CreateObjectFlags.None);
        }
        finally
        {
            // The wrapper keeps its own COM reference, so the raw pointer from the create call is
            // released whether or not wrapping succeeds.
            Marshal.Release((nint)pFactory);
        }
    }

    private static string ReadFamilyName(IDWriteFontFamily family)
    {
        family.GetFamilyNames(out IDWriteLocalizedStrings names);

        try
        {
            string culture = CultureInfo.CurrentUICulture.Name;
            // FindLocaleName sets exists to nonzero only when a match is found. The lookup falls
            // back from the current UI culture to "en-us" and then to index 0. For example, a
            // "de-DE" culture with no German name uses the en-us entry.
            names.FindLocaleName(culture, out uint index, out int exists);
            if (exists == 0)
            {
                names.FindLocaleName("en-us", out index, out exists);
            }

            if (exists == 0)
            {
                index = 0;
            }

            names.GetStringLength(index, out uint length);
            if (length == 0)
            {
                return string.Empty;
            }

            // The reported length leaves out the terminator, so the buffer gets one extra char for
            // it. For example, length 5 gives a 6-char buffer, and the returned string uses the
            // first 5.
            char[] buffer = new char[length + 1];
            fixed (char* ptr = buffer)
            {
                names.GetString(index, ptr, length + 1);
            }

            return new string(buffer, 0, (int)length);
        }
        finally
        {
            ReleaseWrapper(names);
        }
    }

    /// <summary>
    /// FinalRelease drops the wrapper's COM reference right away instead of waiting for garbage
    /// collection.
    /// </summary>
    private static void ReleaseWrapper(object comWrapper)
    {
        ((ComObject)comWrapper).FinalRelease();
    }
}

[GeneratedComInterface]
[Guid("da20d8ef-812a-4c43-9802-62ec4abd7add")]
internal partial interface IDWriteFontFamily : IDWriteFontList
{
    /// <summary>
    /// This returns the family's names in every available locale, and ReadFamilyName picks one of
    /// them.
    /// </summary>
    void GetFamilyNames(out IDWriteLocalizedStrings names);
}
