using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.Appx;

namespace QuareFen.Windows.Shortcuts;

/// <summary>
/// Removes Start-menu tile pins and explicit taskbar pins for the current MSIX package
/// by binding to the shell's TaskbandPin COM object and asking it
/// to drop the shell objects associated with each of the package's AUMIDs.
///
/// Strategy 1 (manifest-driven):
///   Read the application entries of <c>AppxManifest.xml</c>, compute each AUMID as
///   <c>familyName!appId</c>, and call
///   <c>TaskbandPin.IPinnedList3.Modify(placedPidl, null, PLMC_EXPLORER)</c>.
///
/// Strategy 2 (AppsFolder-driven):
///   Enumerate <c>shell:AppsFolder</c> via
///   <c>FOLDERID_AppsFolder</c> -&gt; <c>SHCreateItemInKnownFolder</c> -&gt;
///   <c>IShellItem::BindToHandler(BHID_EnumItems)</c>. Each child item exposes its
///   AUMID via <c>IShellItem::GetDisplayName(SIGDN_PARENTRELATIVEFORPARSING)</c>.
///   Every AUMID with the current package's family-name prefix is then unpinned via
///   the same <c>Modify</c> call.
///
/// Both strategies are wrapped in <c>try</c>/<c>catch</c> and continue on failure
/// so a broken pin call never aborts the caller.
/// </summary>
public sealed class TaskbarPinUnpinner : ITaskbarPinUnpinner
{
    // Caller identifier passed to IPinnedList3::Modify.
    private const uint PLMC_EXPLORER = 0x00000004;

    // KF_FLAG flag accepted by SHCreateItemInKnownFolder. We pass KF_FLAG_DONT_VERIFY
    // because the AppsFolder ItemIDList is virtual.
    private const uint KF_FLAG_DONT_VERIFY = 0x00004000;

    // SIGDN value that returns the AUMID string for AppsFolder children.
    private const uint SIGDN_PARENTRELATIVEFORPARSING = 0x80018001;

    // Safety cap on the AppsFolder enumeration loop.
    private const int MaxAppsFolderItems = 4096;

    private const int S_OK = 0;

    // {90AA3A4E-1CBA-4233-B8BB-535773D48449} - Taskband pin COM class.
    private static readonly Guid CLSID_TaskbandPin = new("90AA3A4E-1CBA-4233-B8BB-535773D48449");

    // {0DD79AE2-D156-45D4-9EEB-3B549769E940} - IPinnedList3.
    private static readonly Guid IID_IPinnedList3 = new("0DD79AE2-D156-45D4-9EEB-3B549769E940");

    // FOLDERID_AppsFolder = {1E87508D-89C2-42F0-8A7E-645A0F50CA58}.
    // Known folder GUID for shell:AppsFolder.
    private static readonly Guid FOLDERID_AppsFolder = new("1E87508D-89C2-42F0-8A7E-645A0F50CA58");

    // IID_IShellItem = {43826D1E-E718-42EE-BC55-A1E261C37BFE}.
    private static readonly Guid IID_IShellItem = new("43826D1E-E718-42EE-BC55-A1E261C37BFE");

    // BHID_EnumItems = {94F60519-2850-4924-AA5A-D15E84868039}. Passed
    // as the `bhid` argument to IShellItem::BindToHandler to ask the handler for an
    // IEnumShellItems representing the child objects of the folder.
    private static readonly Guid BHID_EnumItems = new("94F60519-2850-4924-AA5A-D15E84868039");

    // IID_IEnumShellItems = {70629033-E363-4A28-A567-0DB78006E6D7}.
    // Required interface identifier for the IShellItem::BindToHandler out parameter.
    private static readonly Guid IID_IEnumShellItems = new("70629033-E363-4A28-A567-0DB78006E6D7");

    // -------------------------------------------------------------------------
    // Local COM interface declarations.
    // -------------------------------------------------------------------------

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0DD79AE2-D156-45D4-9EEB-3B549769E940")]
    private interface IPinnedList3
    {
        /// <summary>
        /// Slots are declared in vtable order so that Modify, the only method called, lands at the
        /// right offset; removing or reordering any entry above it shifts the call to a different
        /// native method.
        /// </summary>
        [PreserveSig]
        int EnumObjects(out IntPtr ppenum);

        [PreserveSig]
        int GetPinnableInfo(IntPtr pidl, uint flags, out IntPtr ppPinnableInfo);

        [PreserveSig]
        int IsPinnable(IntPtr pidl, uint flags);

        [PreserveSig]
        int Resolve(IntPtr hwnd, IntPtr pidl, out IntPtr resolvedPidl);

        [PreserveSig]
        int LegacyModify(IntPtr pidlOld, IntPtr pidlNew);

        [PreserveSig]
        int GetChangeCount(out uint changeCount);

        [PreserveSig]
        int IsPinned(IntPtr pidl);

        [PreserveSig]
        int GetPinnedItem(int index, out IntPtr pidl);

        [PreserveSig]
        int GetAppIDForPinnedItem(
            IntPtr pidl,
            [MarshalAs(UnmanagedType.LPWStr)] out string appId);

        [PreserveSig]
        int ItemChangeNotify(IntPtr pidlOld, IntPtr pidlNew);

        [PreserveSig]
        int UpdateForRemovedItemsAsNecessary();

        [PreserveSig]
        int PinShellLink(IntPtr pidl, uint flags);

        [PreserveSig]
        int GetPinnedItemForAppID(
            [MarshalAs(UnmanagedType.LPWStr)] string appId,
            out IntPtr pidl);

        // Modify with caller identifier.
        [PreserveSig]
        int Modify(IntPtr pidlOld, IntPtr pidlNew, uint caller);
    }

    /// <summary>
    /// Only BindToHandler and GetDisplayName are called, but the remaining slots must stay in
    /// vtable order so those two resolve to the right native entries.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE")]
    private interface IShellItem
    {
        [PreserveSig]
        int BindToHandler(
            IntPtr pbc,
            ref Guid bhid,
            ref Guid riid,
            [MarshalAs(UnmanagedType.Interface)] out object ppv);

        [PreserveSig]
        int GetParent(out IShellItem ppsi);

        [PreserveSig]
        int GetDisplayName(uint sigdnName, out IntPtr ppszName);

        [PreserveSig]
        int GetAttributes(uint sfgaoMask, out uint psfgaoAttribs);

        [PreserveSig]
        int Compare(IShellItem psi, uint hint, out int piOrder);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("70629033-E363-4A28-A567-0DB78006E6D7")]
    private interface IEnumShellItems
    {
        /// <summary>
        /// Called with celt = 1 only, so a single out item matches the native array argument;
        /// asking for more than one would overrun it.
        /// </summary>
        [PreserveSig]
        int Next(
            uint celt,
            [MarshalAs(UnmanagedType.Interface)] out IShellItem rgelt,
            out uint pceltFetched);

        [PreserveSig]
        int Skip(uint celt);

        [PreserveSig]
        int Reset();

        [PreserveSig]
        int Clone(out IEnumShellItems ppenum);
    }

    // SHCreateItemInKnownFolder declared locally so the helper has no dependency on
    // Microsoft.Windows.SDK.NET.
    [DllImport("shell32.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
    private static extern int SHCreateItemInKnownFolder(
        [In] ref Guid kfid,
        uint dwKFFlags,
        [MarshalAs(UnmanagedType.LPWStr)] string? pszItem,
        [In] ref Guid riid,
        [MarshalAs(UnmanagedType.Interface)] out IShellItem ppv);

    [DllImport("shell32.dll", ExactSpelling = true)]
    private static extern int SHGetIDListFromObject(
        [MarshalAs(UnmanagedType.IUnknown)] object punk,
        out IntPtr ppidl);

    [DllImport("shell32.dll", ExactSpelling = true)]
    private static extern void ILFree(IntPtr pidl);

    private readonly ILogger logger;
    private readonly IRegistryPackageInfo registryPackageInfo;
    private readonly IDesktopShortcutPackageInfo desktopShortcutPackageInfo;

    public TaskbarPinUnpinner(
        ILogger logger,
        IRegistryPackageInfo registryPackageInfo,
        IDesktopShortcutPackageInfo desktopShortcutPackageInfo)
    {
        this.logger = logger;
        this.registryPackageInfo = registryPackageInfo;
        this.desktopShortcutPackageInfo = desktopShortcutPackageInfo;
    }

    /// <inheritdoc />
    public void UnpinManifestAumidsForCurrentPackage()
    {
        // Runs synchronously: the caller blocks until the STA worker finishes.
        RunOnSta(UnpinManifestAumidsOnCurrentThread);
    }

    /// <inheritdoc />
    public void UnpinAppsFolderAumidsForCurrentPackageFamily()
    {
        RunOnSta(UnpinAppsFolderAumidsOnCurrentThread);
    }

    private void UnpinManifestAumidsOnCurrentThread()
    {
        try
        {
            AppxManifestParser parser =
                new AppxManifestParser(desktopShortcutPackageInfo.InstalledLocation);

            foreach (AppxApplicationEntry entry in parser.GetApplicationEntries())
            {
                // Entries with no Id cannot form "family!appId" and are skipped; manifest AUMIDs
                // are built, not checked to exist.
                if (entry is null || string.IsNullOrEmpty(entry.Id))
                    continue;

                // With family "Contoso.App_8wekyb3d8bbwe" and Id "App" this gives
                // "Contoso.App_8wekyb3d8bbwe!App".
                string aumid = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}!{1}",
                    registryPackageInfo.FamilyName,
                    entry.Id);

                // Each AUMID gets its own try so one failure does not stop the remaining entries.
                try
                {
                    if (TryUnpinByAumidOnCurrentThread(aumid))
                    {
                        logger.LogInfo($"TaskbarPinUnpinner.UnpinManifestAumidsOnCurrentThread: TryUnpinByAumidOnCurrentThread successful for AUMID '{aumid}'");
                    }
                }
                catch (Exception ae)
                {
                    logger.LogError($"TaskbarPinUnpinner.UnpinManifestAumidsOnCurrentThread: TryUnpinByAumidOnCurrentThread threw for AUMID '{aumid}'; continuing.", ae);
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError("TaskbarPinUnpinner.UnpinManifestAumidsOnCurrentThread: failed to enumerate manifest application entries.", ex);
        }
    }

    private void UnpinAppsFolderAumidsOnCurrentThread()
    {
        string? family = registryPackageInfo.FamilyName;
        // Without a family name no prefix can be built, and a bare "!" would match nothing
        // meaningful, so nothing is enumerated.
        if (string.IsNullOrEmpty(family))
            return;

        // AUMIDs always have the form "FamilyName!AppId". We prefix-match on
        // family + '!' so a package whose family name merely starts with ours
        // is not matched.
        string prefix = family + "!";

        // Matching AUMIDs are collected first and all enumeration COM objects are released before
        // any unpin call runs.
        List<string> aumids = EnumerateAppsFolderAumids(prefix);

        foreach (string aumid in aumids)
        {
            try
            {
                if (TryUnpinByAumidOnCurrentThread(aumid))
                {
                    logger.LogInfo($"TaskbarPinUnpinner.UnpinAppsFolderAumidsOnCurrentThread: TryUnpinByAumidOnCurrentThread successful for AUMID '{aumid}'");
                }
            }
            catch (Exception ae)
            {
                logger.LogError($"TaskbarPinUnpinner.UnpinAppsFolderAumidsOnCurrentThread: TryUnpinByAumidOnCurrentThread threw for AUMID '{aumid}'; continuing.", ae);
            }
        }
    }

    // ------------------------------------------------------------------
    // Strategy 2 helpers - AppsFolder enumeration
    // ------------------------------------------------------------------

    private List<string> EnumerateAppsFolderAumids(string aumidPrefix)
    {
        List<string> matches = new();
        IShellItem? appsFolder = null;
        object? enumerator = null;

        try
        {
            // Step 1: bind to shell:AppsFolder via the well-known folder GUID.
            Guid appsFolderId = FOLDERID_AppsFolder;
            Guid iidShellItem = IID_IShellItem;
            int hr = SHCreateItemInKnownFolder(
                ref appsFolderId,
                KF_FLAG_DONT_VERIFY,
                null,
                ref iidShellItem,
                out appsFolder);

            // S_FALSE or other success codes are also treated as failure because only S_OK is
            // accepted.
            if (hr != S_OK || appsFolder is null)
            {
                logger.LogWarn($"TaskbarPinUnpinner.EnumerateAppsFolderAumids: SHCreateItemInKnownFolder(FOLDERID_AppsFolder) returned HRESULT 0x{hr:X8}.");
                return matches;
            }

            // Step 2: ask the folder item to expose its child enumerator.
            Guid bhidEnumItems = BHID_EnumItems;
            Guid iidEnumShellItems = IID_IEnumShellItems;
            int bindHr = appsFolder.BindToHandler(
                IntPtr.Zero,
                ref bhidEnumItems,
                ref iidEnumShellItems,
                out enumerator);

            // The out object is typed as object so a non-enumerator result can be detected by the
            // cast below rather than throwing during marshaling.
            if (bindHr != S_OK || enumerator is null)
            {
                logger.LogWarn($"TaskbarPinUnpinner.EnumerateAppsFolderAumids: IShellItem.BindToHandler(BHID_EnumItems) returned HRESULT 0x{bindHr:X8}.");
                return matches;
            }

            IEnumShellItems? iter = enumerator as IEnumShellItems;
            if (iter is null)
            {
                logger.LogWarn("TaskbarPinUnpinner.EnumerateAppsFolderAumids: BindToHandler returned an object that does not implement IEnumShellItems.");
                return matches;
            }

            // Step 3: pull children one at a time with a hard safety cap.
            for (int index = 0; index < MaxAppsFolderItems; index++)
            {
                // A non-S_OK result (S_FALSE at the end of the list, or an error) or zero fetched
                // items ends the loop; the cap stops it even if the enumerator never reports an
                // end.
                int nextHr = iter.Next(1u, out IShellItem? child, out uint fetched);
                if (nextHr != S_OK || fetched == 0u || child is null)
                    break;

                try
                {
                    // SIGDN_PARENTRELATIVEFORPARSING returns the AUMID for AppsFolder
                    // children.
                    int nameHr = child.GetDisplayName(SIGDN_PARENTRELATIVEFORPARSING, out IntPtr pszName);
                    if (nameHr != S_OK || pszName == IntPtr.Zero)
                        continue;

                    string? aumid;
                    try
                    {
                        aumid = Marshal.PtrToStringUni(pszName);
                    }
                    finally
                    {
                        // The string returned by GetDisplayName is CoTaskMem-allocated and owned
                        // by the caller; it is freed in finally so a failed conversion does not
                        // leak it.
                        Marshal.FreeCoTaskMem(pszName);
                    }

                    if (string.IsNullOrEmpty(aumid))
                        continue;

                    // The match is case-insensitive and includes the trailing '!', so for a family
                    // "Foo_abc" the prefix is "Foo_abc!" and "Foo_abcd!App" is skipped.
                    if (!aumid.StartsWith(aumidPrefix, StringComparison.OrdinalIgnoreCase))
                        continue;
                    matches.Add(aumid);
                }
                finally
                {
                    // Each child is released on every path, including the continue branches, so
                    // the 4096-item loop does not accumulate live RCWs.
                    ReleaseComObject(child);
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError("TaskbarPinUnpinner.EnumerateAppsFolderAumids: exception while enumerating AppsFolder.", ex);
        }
        finally
        {
            // The enumerator is released before the folder that produced it; both may still be
            // null here if an earlier step failed.
            ReleaseComObject(enumerator);
            ReleaseComObject(appsFolder);
        }

        return matches;
    }

    /// <summary>
    /// Attempt to unpin a single AUMID by resolving it to an AppsFolder PIDL
    /// and calling IPinnedList3.Modify on the TaskbandPin COM object when the
    /// item is currently pinned.
    /// </summary>
    private bool TryUnpinByAumidOnCurrentThread(string aumid)
    {
        bool removed = false;
        // An empty AUMID would address the AppsFolder itself rather than one app, so it is
        // rejected.
        if (string.IsNullOrEmpty(aumid))
            return false;

        IntPtr placedPidl = IntPtr.Zero;
        object? pinListObject = null;
        IShellItem? shellItem = null;

        try
        {
            // Step 1: identify the shell object whose AUMID we want to unpin.
            Guid appsFolderId = FOLDERID_AppsFolder;
            Guid iidShellItem = IID_IShellItem;
            // Passing the AUMID as the relative item name addresses the AppsFolder child directly,
            // so no enumeration is needed per unpin.
            int hrCreate = SHCreateItemInKnownFolder(
                ref appsFolderId,
                KF_FLAG_DONT_VERIFY,
                aumid,
                ref iidShellItem,
                out shellItem);

            if (hrCreate != S_OK || shellItem is null)
            {
                logger.LogWarn($"TaskbarPinUnpinner.TryUnpinByAumidOnCurrentThread: SHCreateItemInKnownFolder returned HRESULT 0x{hrCreate:X8} for AUMID '{aumid}'.");
                return false;
            }

            // Step 2: convert that shell item to a fully-rooted ItemIDList PIDL.
            // This is what IPinnedList3.Modify expects.
            int hrPidl = SHGetIDListFromObject(shellItem, out placedPidl);
            if (hrPidl != S_OK || placedPidl == IntPtr.Zero)
            {
                logger.LogWarn($"TaskbarPinUnpinner.TryUnpinByAumidOnCurrentThread: SHGetIDListFromObject returned HRESULT 0x{hrPidl:X8} for AUMID '{aumid}'.");
                return false;
            }

            // Step 3: bind to TaskbandPin.
            Type? taskbandType = Type.GetTypeFromCLSID(CLSID_TaskbandPin, throwOnError: false);
            if (taskbandType is null)
            {
                logger.LogWarn($"TaskbarPinUnpinner.TryUnpinByAumidOnCurrentThread: Type.GetTypeFromCLSID returned null for CLSID {CLSID_TaskbandPin} (AUMID '{aumid}').");
                return false;
            }

            Exception? createException = null;
            try
            {
                // A failure here is kept and logged together with the null-result case below, so
                // both paths return false with the same message.
                pinListObject = Activator.CreateInstance(taskbandType);
            }
            catch (Exception ce)
            {
                createException = ce;
            }

            if (pinListObject is null)
            {
                logger.LogError($"TaskbarPinUnpinner.TryUnpinByAumidOnCurrentThread: Activator.CreateInstance for CLSID {CLSID_TaskbandPin} returned null or threw (AUMID '{aumid}').", createException);
                return false;
            }

            // The cast performs a QueryInterface; an object without IPinnedList3 is logged and
            // still released in finally.
            if (pinListObject is not IPinnedList3 pinList3)
            {
                logger.LogWarn($"TaskbarPinUnpinner.TryUnpinByAumidOnCurrentThread: COM object (type={pinListObject.GetType().FullName}) does not implement IPinnedList3 (IID {IID_IPinnedList3}).");
                return false;
            }

            // Step 4: only unpin items that are currently pinned.
            if (pinList3.IsPinned(placedPidl) == S_OK)
            {
                // Step 5: remove the shell object identified by placedPidl
                // from the pin list.
                int hrModify = pinList3.Modify(placedPidl, IntPtr.Zero, PLMC_EXPLORER);
                if (hrModify == S_OK)
                {
                    removed = true;
                }
                else
                {
                    logger.LogWarn($"TaskbarPinUnpinner.TryUnpinByAumidOnCurrentThread: IPinnedList3.Modify returned HRESULT 0x{hrModify:X8} for AUMID '{aumid}'.");
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError($"TaskbarPinUnpinner.TryUnpinByAumidOnCurrentThread: exception while unpinning AUMID '{aumid}'.", ex);
        }
        finally
        {
            // Release order does not matter here, but every object is released whether or not the
            // unpin succeeded.
            ReleaseComObject(pinListObject);
            ReleaseComObject(shellItem);
            if (placedPidl != IntPtr.Zero)
            {
                ILFree(placedPidl);
            }
        }

        return removed;
    }

    // ------------------------------------------------------------------
    // Threading helpers
    // ------------------------------------------------------------------

    // The shell pin COM objects are used from a dedicated STA worker thread.
    private void RunOnSta(Action work)
    {
        Exception? capturedException = null;

        // Exceptions cannot cross threads, so the worker stores any throw and it is logged after
        // Join on the calling thread.
        Thread staThread = new Thread(() =>
        {
            try
            {
                work();
            }
            catch (Exception ex)
            {
                capturedException = ex;
            }
        })
        {
            // As a background thread it cannot keep the process alive, although Join still waits
            // for it in normal flow.
            IsBackground = true
        };

        // Apartment state must be set before Start; calling it afterwards throws.
        staThread.SetApartmentState(ApartmentState.STA);
        staThread.Start();
        staThread.Join();

        if (capturedException is not null)
        {
            logger.LogError("TaskbarPinUnpinner.RunOnSta: STA worker thread threw.", capturedException);
        }
    }

    private static void ReleaseComObject(object? comObject)
    {
        if (comObject is null)
            return;

        try
        {
            // Releases one RCW reference; callers pass each object once, so the reference count
            // drops only for this code's own use.
            Marshal.ReleaseComObject(comObject);
        }
        catch (Exception)
        {
            // Ignore release failures; there is nothing actionable here.
        }
    }
}
