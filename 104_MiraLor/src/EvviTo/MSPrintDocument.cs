/*
 * Wraps a native Windows Runtime object of class EvviTo.MSPrintDocument so managed code can print
 * XPS and PDF files through it. The public constructor activates the native object through an
 * activation factory cached per COM context, keeps the returned IMSPrintDocument reference in
 * _inner, and registers this instance against its pointer. Each print call and the event then pass
 * _inner to static ABI helpers. Equality and hashing go by the native pointer, not by managed
 * identity. Two lazily made dictionaries serve the interop layer as caches, and COM interface
 * queries are passed on to the native object.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using WinRT;

namespace EvviTo
{
    [WindowsRuntimeType("EvviTo")]
    [WindowsRuntimeHelperType(typeof(global::ABI.EvviTo.MSPrintDocument))]
    [global::ABI.EvviTo.MSPrintDocumentRcwFactory]
    [ProjectedRuntimeClass(typeof(IMSPrintDocument))]
    public sealed partial class MSPrintDocument : ICustomQueryInterface, IWinRTObject, IDynamicInterfaceCastable, System.Runtime.InteropServices.Marshalling.IUnmanagedVirtualMethodTableProvider
    {
        /// <summary>
        /// Native interface pointer that the equality operators and GetHashCode compare.
        /// </summary>
        private nint ThisPtr
        {
            get
            {
                if ((object)_inner != null)
                {
                    return _inner.ThisPtr;
                }
                return ((IWinRTObject)this).NativeObject.ThisPtr;
            }
        }

        private IObjectReference _objRef_global__EvviTo_IMSPrintDocument
        {
            get { return _inner; }
        }

        /// <summary>
        /// Reuses the stored factory only while it belongs to the current COM context; otherwise it
        /// fetches a new one by class name and factory IID and stores it. Concurrent callers may
        /// each fetch one, and the last store is kept.
        /// </summary>
        private static IObjectReference _objRef_global__EvviTo_IMSPrintDocumentFactory
        {
            get
            {
                IObjectReference factory = ___objRef_global__EvviTo_IMSPrintDocumentFactory;
                if ((object)factory != null && factory.IsInCurrentContext)
                {
                    return factory;
                }
                return ___objRef_global__EvviTo_IMSPrintDocumentFactory = ActivationFactory.Get("EvviTo.MSPrintDocument", global::ABI.EvviTo.IMSPrintDocumentFactoryMethods.IID);
            }
        }

        /// <summary>
        /// Native CreateInstance receives the logger and returns a raw pointer. The finally block
        /// releases that pointer whether or not wrapping succeeds, which leaves _inner as its
        /// holder. Registration reads ThisPtr, so it must come after _inner is set.
        /// </summary>
        public MSPrintDocument(ILogger logger)
        {
            nint instancePtr = _IMSPrintDocumentFactoryMethods.CreateInstance(_objRef_global__EvviTo_IMSPrintDocumentFactory, logger);
            try
            {
                _inner = ComWrappersSupport.GetObjectReferenceForInterface(instancePtr, global::ABI.EvviTo.IMSPrintDocumentMethods.IID, false);
            }
            finally
            {
                MarshalInspectable<object>.DisposeAbi(instancePtr);
            }
            ComWrappersSupport.RegisterObjectForInterface(this, ThisPtr);
            ComWrappersHelper.Init(_inner, false);
        }

        public static MSPrintDocument FromAbi(nint thisPtr)
        {
            if (thisPtr == IntPtr.Zero)
            {
                return null;
            }
            return MarshalInspectable<MSPrintDocument>.FromAbi(thisPtr);
        }

        /// <summary>
        /// Builds a wrapper over an existing reference by querying it for IMSPrintDocument; unlike
        /// the public constructor, it neither registers the instance nor calls
        /// ComWrappersHelper.Init.
        /// </summary>
        internal MSPrintDocument(IObjectReference objRef)
        {
            _inner = objRef.As(global::ABI.EvviTo.IMSPrintDocumentMethods.IID);
        }

        /// <summary>
        /// Compares native pointers, with null mapped to zero: two nulls are equal, and two
        /// distinct wrappers over the same pointer are equal too.
        /// </summary>
        public static bool operator ==(MSPrintDocument x, MSPrintDocument y)
        {
            return ((object)x != null ? x.ThisPtr : IntPtr.Zero) == ((object)y != null ? y.ThisPtr : IntPtr.Zero);
        }

        public static bool operator !=(MSPrintDocument x, MSPrintDocument y)
        {
            return !(x == y);
        }

        public bool Equals(MSPrintDocument other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            MSPrintDocument other = obj as MSPrintDocument;
            return (object)other != null && this == other;
        }

        public override int GetHashCode()
        {
            return ThisPtr.GetHashCode();
        }

        bool IWinRTObject.HasUnwrappableNativeObject
        {
            get { return true; }
        }

        IObjectReference IWinRTObject.NativeObject
        {
            get { return _inner; }
        }

        /// <summary>
        /// CompareExchange installs the new dictionary only if the field is still null, so racing
        /// callers all return the one that won.
        /// </summary>
        private ConcurrentDictionary<RuntimeTypeHandle, IObjectReference> MakeQueryInterfaceCache()
        {
            Interlocked.CompareExchange(ref _queryInterfaceCache, new ConcurrentDictionary<RuntimeTypeHandle, IObjectReference>(), null);
            return _queryInterfaceCache;
        }

        ConcurrentDictionary<RuntimeTypeHandle, IObjectReference> IWinRTObject.QueryInterfaceCache
        {
            get { return _queryInterfaceCache ?? MakeQueryInterfaceCache(); }
        }

        private ConcurrentDictionary<RuntimeTypeHandle, object> MakeAdditionalTypeData()
        {
            Interlocked.CompareExchange(ref _additionalTypeData, new ConcurrentDictionary<RuntimeTypeHandle, object>(), null);
            return _additionalTypeData;
        }

        ConcurrentDictionary<RuntimeTypeHandle, object> IWinRTObject.AdditionalTypeData
        {
            get { return _additionalTypeData ?? MakeAdditionalTypeData(); }
        }

        public global::Windows.Foundation.IAsyncActionWithProgress<PrintProgressInfo> PrintXpsAsync(string printerName, string xpsFilePath, string jobName, global::Windows.Storage.Streams.IRandomAccessStream printTicket)
        {
            return global::ABI.EvviTo.IMSPrintDocumentMethods.PrintXpsAsync(_objRef_global__EvviTo_IMSPrintDocument, printerName, xpsFilePath, jobName, printTicket);
        }

        public global::Windows.Foundation.IAsyncActionWithProgress<PrintProgressInfo> PrintPdfAsync(string printerName, string pdfFilePath, string jobName, global::Windows.Storage.Streams.IRandomAccessStream printTicket, PdfPrintPreferences preferences)
        {
            return global::ABI.EvviTo.IMSPrintDocumentMethods.PrintPdfAsync(_objRef_global__EvviTo_IMSPrintDocument, printerName, pdfFilePath, jobName, printTicket, preferences);
        }

        /// <summary>
        /// Each add and each remove asks the ABI helper for the event source, passing this instance
        /// along.
        /// </summary>
        public event global::Windows.Foundation.TypedEventHandler<MSPrintDocument, PrintTicketRequestedEventArgs> PrintTicketRequested
        {
            add
            {
                global::ABI.EvviTo.IMSPrintDocumentMethods.Get_PrintTicketRequested2(_objRef_global__EvviTo_IMSPrintDocument, this).Subscribe(value);
            }
            remove
            {
                global::ABI.EvviTo.IMSPrintDocumentMethods.Get_PrintTicketRequested2(_objRef_global__EvviTo_IMSPrintDocument, this).Unsubscribe(value);
            }
        }

        private bool IsOverridableInterface(Guid iid)
        {
            return false;
        }

        /// <summary>
        /// IsOverridableInterface always returns false, so only IInspectable is left to the default
        /// runtime handling. Any other IID is queried on the native object, where a non-negative
        /// HRESULT means ppv holds the interface.
        /// </summary>
        CustomQueryInterfaceResult ICustomQueryInterface.GetInterface(ref Guid iid, out nint ppv)
        {
            ppv = IntPtr.Zero;
            if (IsOverridableInterface(iid) || global::WinRT.Interop.IID.IID_IInspectable == iid)
            {
                return CustomQueryInterfaceResult.NotHandled;
            }
            if (((IWinRTObject)this).NativeObject.TryAs(iid, out ppv) >= 0)
            {
                return CustomQueryInterfaceResult.Handled;
            }
            return CustomQueryInterfaceResult.NotHandled;
        }
    }
}
