/*
 * Projects four native Windows Runtime classes into .NET so managed code can drive printing
 * through them. Each class keeps one native object reference in _inner and forwards every
 * property, method and event to static ABI helper methods that marshal the call. MSPrintDocument
 * and PdfPrintPreferences can be created from managed code through an activation factory that is
 * looked up by class name and cached per COM context. PrintProgressInfo and
 * PrintTicketRequestedEventArgs are obtained through FromAbi or an internal constructor that wraps
 * an existing reference. In every class, equality and hashing compare native interface pointers
 * rather than managed identity, and COM QueryInterface requests are passed on to the native
 * object.
 */
using global::System;
using global::System.Runtime.InteropServices;
using global::WinRT;

namespace EvviTo
{
    // global::EvviTo.MSPrintDocument
    [global::WinRT.WindowsRuntimeType("EvviTo")]
    [global::WinRT.WindowsRuntimeHelperType(typeof(global::ABI.EvviTo.MSPrintDocument))]
    [global::ABI.EvviTo.MSPrintDocumentRcwFactory]
    [global::WinRT.ProjectedRuntimeClass(typeof(global::EvviTo.IMSPrintDocument))]
    public sealed partial class MSPrintDocument : global::System.Runtime.InteropServices.ICustomQueryInterface, global::WinRT.IWinRTObject, global::System.Runtime.InteropServices.IDynamicInterfaceCastable, global::System.Runtime.InteropServices.Marshalling.IUnmanagedVirtualMethodTableProvider
    {
        /// <summary>
        /// Native pointer of the wrapped object, used for equality, hashing and registering the
        /// wrapper. It reads _inner directly when that is set and otherwise asks the IWinRTObject
        /// view of this instance.
        /// </summary>
        private global::System.IntPtr ThisPtr => _inner is null ? ((global::WinRT.IWinRTObject)this).NativeObject.ThisPtr : _inner.ThisPtr;
        /// <summary>
        /// Every method and event on MSPrintDocument passes this reference to the ABI helpers, so a
        /// constructor must have set it before any member is used.
        /// </summary>
        private global::WinRT.IObjectReference _objRef_global__EvviTo_IMSPrintDocument => _inner; // We require that all runtime class inner references are cached and not resolved on each request.
        /// <summary>
        /// Activation factory for "EvviTo.MSPrintDocument", requested for the
        /// IMSPrintDocumentFactory interface so the constructor can pass a logger. It is kept in a
        /// static field shared by all instances.
        /// </summary>
        private static global::WinRT.IObjectReference _objRef_global__EvviTo_IMSPrintDocumentFactory
        {
            get
            {
                var objRef = ___objRef_global__EvviTo_IMSPrintDocumentFactory;
                // A cached factory is reused only while it belongs to the calling thread's COM
                // context. A thread in another context gets a freshly fetched factory, which then
                // replaces the cached one.
                if (objRef is not null && objRef.IsInCurrentContext)
                {
                    return objRef;
                }

                // The assignment both refreshes the cache and supplies the return value. If two
                // threads race here, each may fetch a factory, and the later write is the one
                // kept.
                return ___objRef_global__EvviTo_IMSPrintDocumentFactory = global::WinRT.ActivationFactory.Get("EvviTo.MSPrintDocument", global::ABI.EvviTo.IMSPrintDocumentFactoryMethods.IID);
            }
        }
        /// <summary>
        /// Creates a new native object through the factory's CreateInstance, passing the logger. It
        /// then wraps the returned pointer as an IMSPrintDocument reference in _inner and registers
        /// this managed object for that pointer.
        /// </summary>
        public MSPrintDocument(global::EvviTo.ILogger logger)
        {
            global::System.IntPtr ptr = global::ABI.EvviTo.IMSPrintDocumentFactoryMethods.CreateInstance(_objRef_global__EvviTo_IMSPrintDocumentFactory, logger);
            // The finally block releases the pointer from CreateInstance whether or not wrapping
            // succeeds, so a throw from GetObjectReferenceForInterface does not leave that raw
            // reference held.
            try
            {
                _inner = global::WinRT.ComWrappersSupport.GetObjectReferenceForInterface(ptr, global::ABI.EvviTo.IMSPrintDocumentMethods.IID);
            }
            finally
            {
                WinRT.MarshalInspectable<object>.DisposeAbi(ptr);
            }

            // This must run after _inner is assigned, because ThisPtr reads _inner to find the
            // pointer being registered.
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, ThisPtr);
            WinRT.ComWrappersHelper.Init(_inner, false);
        }

        /// <summary>
        /// Turns a raw ABI pointer into a managed MSPrintDocument. A zero pointer yields null, and
        /// any other pointer is handed to MarshalInspectable to obtain the wrapper.
        /// </summary>
        public static global::EvviTo.MSPrintDocument FromAbi(global::System.IntPtr thisPtr)
        {
            if (thisPtr == default)
            {
                return default;
            }
            return global::WinRT.MarshalInspectable<global::EvviTo.MSPrintDocument>.FromAbi(thisPtr);
        }
        /// <summary>
        /// Wraps an existing native reference by asking it for the IMSPrintDocument interface.
        /// Unlike the public constructor, it creates no native object and does no registration.
        /// </summary>
        internal MSPrintDocument(global::WinRT.IObjectReference objRef)
        {
            _inner = objRef.As(global::ABI.EvviTo.IMSPrintDocumentMethods.IID);
        }
        /// <summary>
        /// Compares native pointers, treating null as pointer zero. Two nulls are equal, null never
        /// equals a live wrapper, and two distinct managed wrappers over the same native pointer
        /// compare equal.
        /// </summary>
        public static bool operator ==(global::EvviTo.MSPrintDocument x, global::EvviTo.MSPrintDocument y) => (x is null ? new IntPtr(0) : x.ThisPtr) == (y is null ? new IntPtr(0) : y.ThisPtr);
        public static bool operator !=(global::EvviTo.MSPrintDocument x, global::EvviTo.MSPrintDocument y) => !(x == y);
        public bool Equals(MSPrintDocument other) => this == other;
        public override bool Equals([global::System.Diagnostics.CodeAnalysis.NotNullWhen(true)] object obj) => obj is MSPrintDocument that && this == that;
        /// <summary>
        /// Hashes the same pointer that == compares, so wrappers that compare equal also share a
        /// hash code.
        /// </summary>
        public override int GetHashCode() => ThisPtr.GetHashCode();

        bool global::WinRT.IWinRTObject.HasUnwrappableNativeObject => true;

        /// <summary>
        /// The interop runtime reaches the native object through this property. It returns _inner,
        /// the same reference the members use.
        /// </summary>
        global::WinRT.IObjectReference global::WinRT.IWinRTObject.NativeObject => _inner;
        /// <summary>
        /// Creates the query-interface cache on first use. CompareExchange stores the new
        /// dictionary only if the field is still null, so when two threads race, one dictionary
        /// wins and both callers return that one.
        /// </summary>
        private global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> MakeQueryInterfaceCache()
        {
            global::System.Threading.Interlocked.CompareExchange(ref _queryInterfaceCache, new(), null);
            return _queryInterfaceCache;
        }

        /// <summary>
        /// After the first call the field is non-null, and the stored dictionary is returned
        /// without allocating.
        /// </summary>
        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> global::WinRT.IWinRTObject.QueryInterfaceCache => _queryInterfaceCache ?? MakeQueryInterfaceCache();

        /// <summary>
        /// Uses the same race-tolerant lazy creation for the per-type data dictionary that the
        /// interop runtime keeps on this object.
        /// </summary>
        private global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, object> MakeAdditionalTypeData()
        {
            global::System.Threading.Interlocked.CompareExchange(ref _additionalTypeData, new(), null);
            return _additionalTypeData;
        }

        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, object> global::WinRT.IWinRTObject.AdditionalTypeData => _additionalTypeData ?? MakeAdditionalTypeData();
        /// <summary>
        /// Forwards all four arguments unchanged to the native method. The returned async action
        /// reports progress as PrintProgressInfo objects.
        /// </summary>
        public global::Windows.Foundation.IAsyncActionWithProgress<global::EvviTo.PrintProgressInfo> PrintXpsAsync(string printerName, string xpsFilePath, string jobName, global::Windows.Storage.Streams.IRandomAccessStream printTicket)
        {
            return global::ABI.EvviTo.IMSPrintDocumentMethods.PrintXpsAsync(_objRef_global__EvviTo_IMSPrintDocument, printerName, xpsFilePath, jobName, printTicket);
        }

        /// <summary>
        /// Works like PrintXpsAsync but takes a PDF path and also passes the PdfPrintPreferences
        /// object through to the native side.
        /// </summary>
        public global::Windows.Foundation.IAsyncActionWithProgress<global::EvviTo.PrintProgressInfo> PrintPdfAsync(string printerName, string pdfFilePath, string jobName, global::Windows.Storage.Streams.IRandomAccessStream printTicket, global::EvviTo.PdfPrintPreferences preferences)
        {
            return global::ABI.EvviTo.IMSPrintDocumentMethods.PrintPdfAsync(_objRef_global__EvviTo_IMSPrintDocument, printerName, pdfFilePath, jobName, printTicket, preferences);
        }

        /// <summary>
        /// Each add or remove looks up the native event source for this object through the ABI
        /// helper and subscribes or unsubscribes the handler there. Handlers receive this
        /// MSPrintDocument as the sender.
        /// </summary>
        public event global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs> PrintTicketRequested { add => global::ABI.EvviTo.IMSPrintDocumentMethods.Get_PrintTicketRequested2(_objRef_global__EvviTo_IMSPrintDocument, this).Subscribe(value); remove => global::ABI.EvviTo.IMSPrintDocumentMethods.Get_PrintTicketRequested2(_objRef_global__EvviTo_IMSPrintDocument, this).Unsubscribe(value); }

        /// <summary>
        /// Returns false for every IID, so GetInterface never reserves an interface for a managed
        /// override.
        /// </summary>
        private bool IsOverridableInterface(global::System.Guid iid)
        {
            return false;
        }

        /// <summary>
        /// Answers a COM QueryInterface on this wrapper. IInspectable and IWeakReferenceSource are
        /// left NotHandled so the runtime's default handling answers them; any other IID is queried
        /// on the native object.
        /// </summary>
        global::System.Runtime.InteropServices.CustomQueryInterfaceResult global::System.Runtime.InteropServices.ICustomQueryInterface.GetInterface(ref global::System.Guid iid, out global::System.IntPtr ppv)
        {
            ppv = default;
            if (this.IsOverridableInterface(iid) ||
                global::WinRT.Interop.IID.IID_IInspectable == iid ||
                global::WinRT.Interop.IID.IID_IWeakReferenceSource == iid)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
            }

            // TryAs returns an HRESULT, and any value of zero or more means success. In that case
            // ppv carries the native interface pointer back to the caller.
            if (((WinRT.IWinRTObject)this).NativeObject.TryAs(iid, out ppv) >= 0)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.Handled;
            }

            // A failing HRESULT is reported as NotHandled, which lets the runtime continue with
            // its own interface lookup.
            return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
        }
    }

    // global::EvviTo.PdfPrintPreferences
    [global::WinRT.WindowsRuntimeType("EvviTo")]
    [global::WinRT.WindowsRuntimeHelperType(typeof(global::ABI.EvviTo.PdfPrintPreferences))]
    [global::ABI.EvviTo.PdfPrintPreferencesRcwFactory]
    [global::WinRT.ProjectedRuntimeClass(typeof(global::EvviTo.IPdfPrintPreferences))]
    public sealed partial class PdfPrintPreferences : global::System.Runtime.InteropServices.ICustomQueryInterface, global::WinRT.IWinRTObject, global::System.Runtime.InteropServices.IDynamicInterfaceCastable, global::System.Runtime.InteropServices.Marshalling.IUnmanagedVirtualMethodTableProvider
    {
        /// <summary>
        /// As in MSPrintDocument, this is the native pointer behind equality, hashing and
        /// registration.
        /// </summary>
        private global::System.IntPtr ThisPtr => _inner is null ? ((global::WinRT.IWinRTObject)this).NativeObject.ThisPtr : _inner.ThisPtr;
        /// <summary>
        /// All six preference properties read and write through this reference.
        /// </summary>
        private global::WinRT.IObjectReference _objRef_global__EvviTo_IPdfPrintPreferences => _inner; // We require that all runtime class inner references are cached and not resolved on each request.
        /// <summary>
        /// The factory is fetched without an interface IID because it is used only for
        /// parameterless activation. It is cached per COM context in the same way as the
        /// MSPrintDocument factory.
        /// </summary>
        private static global::WinRT.IObjectReference _objRef_global__EvviTo_PdfPrintPreferences
        {
            get
            {
                var objRef = ___objRef_global__EvviTo_PdfPrintPreferences;
                if (objRef is not null && objRef.IsInCurrentContext)
                {
                    return objRef;
                }

                return ___objRef_global__EvviTo_PdfPrintPreferences = global::WinRT.ActivationFactory.Get("EvviTo.PdfPrintPreferences");
            }
        }
        /// <summary>
        /// Activates a default native instance and asks it for IPdfPrintPreferences in the same
        /// call. The result is stored in _inner before registration, because registration reads
        /// ThisPtr.
        /// </summary>
        public unsafe PdfPrintPreferences()
        {
            _inner = global::ABI.WinRT.Interop.IActivationFactoryMethods.ActivateInstanceUnsafe(_objRef_global__EvviTo_PdfPrintPreferences, global::ABI.EvviTo.IPdfPrintPreferencesMethods.IID);
            global::WinRT.ComWrappersSupport.RegisterObjectForInterface(this, ThisPtr);
            WinRT.ComWrappersHelper.Init(_inner, false);
        }

        /// <summary>
        /// A zero pointer gives null; otherwise MarshalInspectable supplies the wrapper for the
        /// native preferences object.
        /// </summary>
        public static global::EvviTo.PdfPrintPreferences FromAbi(global::System.IntPtr thisPtr)
        {
            if (thisPtr == default)
            {
                return default;
            }
            return global::WinRT.MarshalInspectable<global::EvviTo.PdfPrintPreferences>.FromAbi(thisPtr);
        }
        /// <summary>
        /// Wraps an existing reference as IPdfPrintPreferences without activating a new native
        /// object.
        /// </summary>
        internal PdfPrintPreferences(global::WinRT.IObjectReference objRef)
        {
            _inner = objRef.As(global::ABI.EvviTo.IPdfPrintPreferencesMethods.IID);
        }
        /// <summary>
        /// Uses the same pointer equality as MSPrintDocument: null counts as zero, and separate
        /// wrappers over one native pointer are equal.
        /// </summary>
        public static bool operator ==(global::EvviTo.PdfPrintPreferences x, global::EvviTo.PdfPrintPreferences y) => (x is null ? new IntPtr(0) : x.ThisPtr) == (y is null ? new IntPtr(0) : y.ThisPtr);
        public static bool operator !=(global::EvviTo.PdfPrintPreferences x, global::EvviTo.PdfPrintPreferences y) => !(x == y);
        public bool Equals(PdfPrintPreferences other) => this == other;
        public override bool Equals([global::System.Diagnostics.CodeAnalysis.NotNullWhen(true)] object obj) => obj is PdfPrintPreferences that && this == that;
        public override int GetHashCode() => ThisPtr.GetHashCode();

        bool global::WinRT.IWinRTObject.HasUnwrappableNativeObject => true;

        global::WinRT.IObjectReference global::WinRT.IWinRTObject.NativeObject => _inner;
        /// <summary>
        /// One dictionary survives a creation race because of CompareExchange, as in
        /// MSPrintDocument.
        /// </summary>
        private global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> MakeQueryInterfaceCache()
        {
            global::System.Threading.Interlocked.CompareExchange(ref _queryInterfaceCache, new(), null);
            return _queryInterfaceCache;
        }

        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> global::WinRT.IWinRTObject.QueryInterfaceCache => _queryInterfaceCache ?? MakeQueryInterfaceCache();

        private global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, object> MakeAdditionalTypeData()
        {
            global::System.Threading.Interlocked.CompareExchange(ref _additionalTypeData, new(), null);
            return _additionalTypeData;
        }

        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, object> global::WinRT.IWinRTObject.AdditionalTypeData => _additionalTypeData ?? MakeAdditionalTypeData();
        /// <summary>
        /// Each get and set is a live native call; nothing is stored on the managed side. This
        /// wrapper applies no range check, so a value such as 0 or -300 reaches the native setter
        /// unchanged.
        /// </summary>
        public int DpiX
        {
            get => global::ABI.EvviTo.IPdfPrintPreferencesMethods.get_DpiX(_objRef_global__EvviTo_IPdfPrintPreferences);
            set => global::ABI.EvviTo.IPdfPrintPreferencesMethods.set_DpiX(_objRef_global__EvviTo_IPdfPrintPreferences, value);
        }
        public int DpiY
        {
            get => global::ABI.EvviTo.IPdfPrintPreferencesMethods.get_DpiY(_objRef_global__EvviTo_IPdfPrintPreferences);
            set => global::ABI.EvviTo.IPdfPrintPreferencesMethods.set_DpiY(_objRef_global__EvviTo_IPdfPrintPreferences, value);
        }
        /// <summary>
        /// The boolean flags are forwarded the same way. An instance of this class is what
        /// PrintPdfAsync takes as its preferences argument.
        /// </summary>
        public bool OptimizeForBlackAndWhite
        {
            get => global::ABI.EvviTo.IPdfPrintPreferencesMethods.get_OptimizeForBlackAndWhite(_objRef_global__EvviTo_IPdfPrintPreferences);
            set => global::ABI.EvviTo.IPdfPrintPreferencesMethods.set_OptimizeForBlackAndWhite(_objRef_global__EvviTo_IPdfPrintPreferences, value);
        }
        public bool PrintAsBitmap
        {
            get => global::ABI.EvviTo.IPdfPrintPreferencesMethods.get_PrintAsBitmap(_objRef_global__EvviTo_IPdfPrintPreferences);
            set => global::ABI.EvviTo.IPdfPrintPreferencesMethods.set_PrintAsBitmap(_objRef_global__EvviTo_IPdfPrintPreferences, value);
        }
        public int RasterDpi
        {
            get => global::ABI.EvviTo.IPdfPrintPreferencesMethods.get_RasterDpi(_objRef_global__EvviTo_IPdfPrintPreferences);
            set => global::ABI.EvviTo.IPdfPrintPreferencesMethods.set_RasterDpi(_objRef_global__EvviTo_IPdfPrintPreferences, value);
        }
        public bool UpscaleLowResolutionImages
        {
            get => global::ABI.EvviTo.IPdfPrintPreferencesMethods.get_UpscaleLowResolutionImages(_objRef_global__EvviTo_IPdfPrintPreferences);
            set => global::ABI.EvviTo.IPdfPrintPreferencesMethods.set_UpscaleLowResolutionImages(_objRef_global__EvviTo_IPdfPrintPreferences, value);
        }

        private bool IsOverridableInterface(global::System.Guid iid)
        {
            return false;
        }

        /// <summary>
        /// Leaves IInspectable and IWeakReferenceSource to the runtime and queries the native
        /// object for every other IID, returning Handled only on a successful HRESULT.
        /// </summary>
        global::System.Runtime.InteropServices.CustomQueryInterfaceResult global::System.Runtime.InteropServices.ICustomQueryInterface.GetInterface(ref global::System.Guid iid, out global::System.IntPtr ppv)
        {
            ppv = default;
            if (this.IsOverridableInterface(iid) ||
                global::WinRT.Interop.IID.IID_IInspectable == iid ||
                global::WinRT.Interop.IID.IID_IWeakReferenceSource == iid)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
            }

            if (((WinRT.IWinRTObject)this).NativeObject.TryAs(iid, out ppv) >= 0)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.Handled;
            }

            return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
        }
    }

    // global::EvviTo.PrintProgressInfo
    [global::WinRT.WindowsRuntimeType("EvviTo")]
    [global::WinRT.WindowsRuntimeHelperType(typeof(global::ABI.EvviTo.PrintProgressInfo))]
    [global::ABI.EvviTo.PrintProgressInfoRcwFactory]
    [global::WinRT.ProjectedRuntimeClass(typeof(global::EvviTo.IPrintProgressInfo))]
    public sealed partial class PrintProgressInfo : global::System.Runtime.InteropServices.ICustomQueryInterface, global::WinRT.IWinRTObject, global::System.Runtime.InteropServices.IDynamicInterfaceCastable, global::System.Runtime.InteropServices.Marshalling.IUnmanagedVirtualMethodTableProvider
    {
        /// <summary>
        /// As in the other classes, this is the native pointer used for equality, hashing and the
        /// interface lookups below.
        /// </summary>
        private global::System.IntPtr ThisPtr => _inner is null ? ((global::WinRT.IWinRTObject)this).NativeObject.ThisPtr : _inner.ThisPtr;
        private global::WinRT.IObjectReference _objRef_global__EvviTo_IPrintProgressInfo => _inner; // We require that all runtime class inner references are cached and not resolved on each request.

        /// <summary>
        /// Wraps a native progress object such as those reported by the print methods' async
        /// actions. A zero pointer gives null.
        /// </summary>
        public static global::EvviTo.PrintProgressInfo FromAbi(global::System.IntPtr thisPtr)
        {
            if (thisPtr == default)
            {
                return default;
            }
            return global::WinRT.MarshalInspectable<global::EvviTo.PrintProgressInfo>.FromAbi(thisPtr);
        }
        /// <summary>
        /// Wraps an existing reference as IPrintProgressInfo. This internal constructor is the only
        /// constructor in this class.
        /// </summary>
        internal PrintProgressInfo(global::WinRT.IObjectReference objRef)
        {
            _inner = objRef.As(global::ABI.EvviTo.IPrintProgressInfoMethods.IID);
        }
        /// <summary>
        /// Equal when both sides wrap the same native pointer or both are null.
        /// </summary>
        public static bool operator ==(global::EvviTo.PrintProgressInfo x, global::EvviTo.PrintProgressInfo y) => (x is null ? new IntPtr(0) : x.ThisPtr) == (y is null ? new IntPtr(0) : y.ThisPtr);
        public static bool operator !=(global::EvviTo.PrintProgressInfo x, global::EvviTo.PrintProgressInfo y) => !(x == y);
        public bool Equals(PrintProgressInfo other) => this == other;
        public override bool Equals([global::System.Diagnostics.CodeAnalysis.NotNullWhen(true)] object obj) => obj is PrintProgressInfo that && this == that;
        public override int GetHashCode() => ThisPtr.GetHashCode();

        bool global::WinRT.IWinRTObject.HasUnwrappableNativeObject => true;

        global::WinRT.IObjectReference global::WinRT.IWinRTObject.NativeObject => _inner;
        /// <summary>
        /// Lazily creates the cache, keeping whichever dictionary wins a race.
        /// </summary>
        private global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> MakeQueryInterfaceCache()
        {
            global::System.Threading.Interlocked.CompareExchange(ref _queryInterfaceCache, new(), null);
            return _queryInterfaceCache;
        }

        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> global::WinRT.IWinRTObject.QueryInterfaceCache => _queryInterfaceCache ?? MakeQueryInterfaceCache();

        private global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, object> MakeAdditionalTypeData()
        {
            global::System.Threading.Interlocked.CompareExchange(ref _additionalTypeData, new(), null);
            return _additionalTypeData;
        }

        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, object> global::WinRT.IWinRTObject.AdditionalTypeData => _additionalTypeData ?? MakeAdditionalTypeData();
        /// <summary>
        /// Every progress field is read from the native object on each access rather than captured
        /// once. Two reads of CurrentPage can therefore differ if the native object changes the
        /// value between them.
        /// </summary>
        public int CurrentDocument
        {
            get => global::ABI.EvviTo.IPrintProgressInfoMethods.get_CurrentDocument(_objRef_global__EvviTo_IPrintProgressInfo);
            set => global::ABI.EvviTo.IPrintProgressInfoMethods.set_CurrentDocument(_objRef_global__EvviTo_IPrintProgressInfo, value);
        }
        public int CurrentPage
        {
            get => global::ABI.EvviTo.IPrintProgressInfoMethods.get_CurrentPage(_objRef_global__EvviTo_IPrintProgressInfo);
            set => global::ABI.EvviTo.IPrintProgressInfoMethods.set_CurrentPage(_objRef_global__EvviTo_IPrintProgressInfo, value);
        }
        public int CurrentPageTotal
        {
            get => global::ABI.EvviTo.IPrintProgressInfoMethods.get_CurrentPageTotal(_objRef_global__EvviTo_IPrintProgressInfo);
            set => global::ABI.EvviTo.IPrintProgressInfoMethods.set_CurrentPageTotal(_objRef_global__EvviTo_IPrintProgressInfo, value);
        }
        /// <summary>
        /// JobId is unsigned, unlike the other counters, and is passed through as a uint.
        /// </summary>
        public uint JobId
        {
            get => global::ABI.EvviTo.IPrintProgressInfoMethods.get_JobId(_objRef_global__EvviTo_IPrintProgressInfo);
            set => global::ABI.EvviTo.IPrintProgressInfoMethods.set_JobId(_objRef_global__EvviTo_IPrintProgressInfo, value);
        }
        /// <summary>
        /// PackageStatus is exposed as a raw int; this wrapper maps it to no enum.
        /// </summary>
        public int PackageStatus
        {
            get => global::ABI.EvviTo.IPrintProgressInfoMethods.get_PackageStatus(_objRef_global__EvviTo_IPrintProgressInfo);
            set => global::ABI.EvviTo.IPrintProgressInfoMethods.set_PackageStatus(_objRef_global__EvviTo_IPrintProgressInfo, value);
        }
        public int TotalPages
        {
            get => global::ABI.EvviTo.IPrintProgressInfoMethods.get_TotalPages(_objRef_global__EvviTo_IPrintProgressInfo);
            set => global::ABI.EvviTo.IPrintProgressInfoMethods.set_TotalPages(_objRef_global__EvviTo_IPrintProgressInfo, value);
        }

        private bool IsOverridableInterface(global::System.Guid iid)
        {
            return false;
        }

        /// <summary>
        /// Leaves IInspectable and IWeakReferenceSource to the runtime and forwards any other IID
        /// to the native object.
        /// </summary>
        global::System.Runtime.InteropServices.CustomQueryInterfaceResult global::System.Runtime.InteropServices.ICustomQueryInterface.GetInterface(ref global::System.Guid iid, out global::System.IntPtr ppv)
        {
            ppv = default;
            if (this.IsOverridableInterface(iid) ||
                global::WinRT.Interop.IID.IID_IInspectable == iid ||
                global::WinRT.Interop.IID.IID_IWeakReferenceSource == iid)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
            }

            if (((WinRT.IWinRTObject)this).NativeObject.TryAs(iid, out ppv) >= 0)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.Handled;
            }

            return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
        }
    }

    // global::EvviTo.PrintTicketRequestedEventArgs
    [global::WinRT.WindowsRuntimeType("EvviTo")]
    [global::WinRT.WindowsRuntimeHelperType(typeof(global::ABI.EvviTo.PrintTicketRequestedEventArgs))]
    [global::ABI.EvviTo.PrintTicketRequestedEventArgsRcwFactory]
    [global::WinRT.ProjectedRuntimeClass(typeof(global::EvviTo.IPrintTicketRequestedEventArgs))]
    public sealed partial class PrintTicketRequestedEventArgs : global::System.Runtime.InteropServices.ICustomQueryInterface, global::WinRT.IWinRTObject, global::System.Runtime.InteropServices.IDynamicInterfaceCastable, global::System.Runtime.InteropServices.Marshalling.IUnmanagedVirtualMethodTableProvider
    {
        /// <summary>
        /// As in the other classes, this is the native pointer used for equality, hashing and the
        /// interface lookups below.
        /// </summary>
        private global::System.IntPtr ThisPtr => _inner is null ? ((global::WinRT.IWinRTObject)this).NativeObject.ThisPtr : _inner.ThisPtr;
        private global::WinRT.IObjectReference _objRef_global__EvviTo_IPrintTicketRequestedEventArgs => _inner; // We require that all runtime class inner references are cached and not resolved on each request.

        /// <summary>
        /// Wraps a native event-arguments pointer. A zero pointer gives null.
        /// </summary>
        public static global::EvviTo.PrintTicketRequestedEventArgs FromAbi(global::System.IntPtr thisPtr)
        {
            if (thisPtr == default)
            {
                return default;
            }
            return global::WinRT.MarshalInspectable<global::EvviTo.PrintTicketRequestedEventArgs>.FromAbi(thisPtr);
        }
        /// <summary>
        /// Wraps an existing reference as IPrintTicketRequestedEventArgs without creating a native
        /// object.
        /// </summary>
        internal PrintTicketRequestedEventArgs(global::WinRT.IObjectReference objRef)
        {
            _inner = objRef.As(global::ABI.EvviTo.IPrintTicketRequestedEventArgsMethods.IID);
        }
        /// <summary>
        /// Equal when both sides wrap the same native pointer or both are null.
        /// </summary>
        public static bool operator ==(global::EvviTo.PrintTicketRequestedEventArgs x, global::EvviTo.PrintTicketRequestedEventArgs y) => (x is null ? new IntPtr(0) : x.ThisPtr) == (y is null ? new IntPtr(0) : y.ThisPtr);
        public static bool operator !=(global::EvviTo.PrintTicketRequestedEventArgs x, global::EvviTo.PrintTicketRequestedEventArgs y) => !(x == y);
        public bool Equals(PrintTicketRequestedEventArgs other) => this == other;
        public override bool Equals([global::System.Diagnostics.CodeAnalysis.NotNullWhen(true)] object obj) => obj is PrintTicketRequestedEventArgs that && this == that;
        public override int GetHashCode() => ThisPtr.GetHashCode();

        bool global::WinRT.IWinRTObject.HasUnwrappableNativeObject => true;

        global::WinRT.IObjectReference global::WinRT.IWinRTObject.NativeObject => _inner;
        /// <summary>
        /// Lazily creates the cache, keeping whichever dictionary wins a race.
        /// </summary>
        private global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> MakeQueryInterfaceCache()
        {
            global::System.Threading.Interlocked.CompareExchange(ref _queryInterfaceCache, new(), null);
            return _queryInterfaceCache;
        }

        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, global::WinRT.IObjectReference> global::WinRT.IWinRTObject.QueryInterfaceCache => _queryInterfaceCache ?? MakeQueryInterfaceCache();

        private global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, object> MakeAdditionalTypeData()
        {
            global::System.Threading.Interlocked.CompareExchange(ref _additionalTypeData, new(), null);
            return _additionalTypeData;
        }

        global::System.Collections.Concurrent.ConcurrentDictionary<global::System.RuntimeTypeHandle, object> global::WinRT.IWinRTObject.AdditionalTypeData => _additionalTypeData ?? MakeAdditionalTypeData();
        /// <summary>
        /// All three properties are read-only here, and each one is fetched from the native object
        /// on every access.
        /// </summary>
        public global::EvviTo.PrintTicketLevel CurrentPrintTicketLevel
        {
            get => global::ABI.EvviTo.IPrintTicketRequestedEventArgsMethods.get_CurrentPrintTicketLevel(_objRef_global__EvviTo_IPrintTicketRequestedEventArgs);
        }
        /// <summary>
        /// The stream is returned exactly as the native getter supplies it.
        /// </summary>
        public global::Windows.Storage.Streams.IRandomAccessStream PrintTicket
        {
            get => global::ABI.EvviTo.IPrintTicketRequestedEventArgsMethods.get_PrintTicket(_objRef_global__EvviTo_IPrintTicketRequestedEventArgs);
        }
        public int Sequence
        {
            get => global::ABI.EvviTo.IPrintTicketRequestedEventArgsMethods.get_Sequence(_objRef_global__EvviTo_IPrintTicketRequestedEventArgs);
        }

        private bool IsOverridableInterface(global::System.Guid iid)
        {
            return false;
        }

        /// <summary>
        /// Leaves IInspectable and IWeakReferenceSource to the runtime and queries the native
        /// object for any other IID, returning NotHandled when that query fails.
        /// </summary>
        global::System.Runtime.InteropServices.CustomQueryInterfaceResult global::System.Runtime.InteropServices.ICustomQueryInterface.GetInterface(ref global::System.Guid iid, out global::System.IntPtr ppv)
        {
            ppv = default;
            if (this.IsOverridableInterface(iid) ||
                global::WinRT.Interop.IID.IID_IInspectable == iid ||
                global::WinRT.Interop.IID.IID_IWeakReferenceSource == iid)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
            }

            if (((WinRT.IWinRTObject)this).NativeObject.TryAs(iid, out ppv) >= 0)
            {
                return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.Handled;
            }

            return global::System.Runtime.InteropServices.CustomQueryInterfaceResult.NotHandled;
        }
    }
}
