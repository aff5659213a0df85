/*
 * Lets the WinRT interop layer pass MSPrintDocument objects across the native boundary, and keeps
 * one PrintTicketRequested event source per managed wrapper. The event-source table is created
 * lazily and only once. Each wrapper object then gets its own entry, so repeated subscriptions on
 * the same wrapper share state. The ABI struct converts between the projected class and raw
 * interface pointers or object references, for single values and arrays, and releases what it
 * created. The attribute class rebuilds a projected MSPrintDocument from an inspectable object
 * reference.
 */
using WinRT;

namespace ABI.EvviTo
{
    internal static partial class IMSPrintDocumentMethods
    {
        /// <summary>
        /// Publishes a new table only if the field is still null. When two threads race,
        /// CompareExchange keeps the first table and drops the loser's instance. That is why the
        /// field is read back rather than the new object returned.
        /// </summary>
        private static global::System.Runtime.CompilerServices.ConditionalWeakTable<object, ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs>>> MakePrintTicketRequestedTable()
        {
            global::System.Threading.Interlocked.CompareExchange(ref _PrintTicketRequested_, new global::System.Runtime.CompilerServices.ConditionalWeakTable<object, ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs>>>(), null);
            return _PrintTicketRequested_;
        }

        /// <summary>
        /// Reads the field first, so the Interlocked path runs only until a table exists.
        /// </summary>
        private static global::System.Runtime.CompilerServices.ConditionalWeakTable<object, ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs>>> _PrintTicketRequested => _PrintTicketRequested_ ?? MakePrintTicketRequestedTable();

        /// <summary>
        /// Returns the event source tied to the wrapper object _thisObj, creating it from _obj on
        /// first use. The table holds its keys weakly, so the entry goes away with the wrapper
        /// instead of keeping it alive.
        /// </summary>
        internal static ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs>> Get_PrintTicketRequested2(global::WinRT.IObjectReference _obj, object _thisObj)
        {
            return _PrintTicketRequested.GetValue(_thisObj, key => new global::WinRT._EventSource_global__Windows_Foundation_TypedEventHandler_global__EvviTo_MSPrintDocument__global__EvviTo_PrintTicketRequestedEventArgs_(_obj, 8));
        }
    }
}
namespace ABI.EvviTo
{
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public struct MSPrintDocument
    {
        /// <summary>
        /// Returns null for a null object; otherwise wraps it as an object reference for the
        /// interface identified by IMSPrintDocumentMethods.IID.
        /// </summary>
        public static unsafe global::WinRT.IObjectReference CreateMarshaler(global::EvviTo.MSPrintDocument obj) => obj is not null ? global::WinRT.MarshalInspectable<global::EvviTo.MSPrintDocument>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>((global::EvviTo.MSPrintDocument)obj, ABI.EvviTo.IMSPrintDocumentMethods.IID, true) : null;
        public static unsafe global::WinRT.ObjectReferenceValue CreateMarshaler2(global::EvviTo.MSPrintDocument obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2(obj, ABI.EvviTo.IMSPrintDocumentMethods.IID, true);
        /// <summary>
        /// A null reference maps to a zero pointer instead of reaching the helper.
        /// </summary>
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is not null ? global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value) : global::System.IntPtr.Zero;
        public static global::EvviTo.MSPrintDocument FromAbi(nint thisPtr) => global::EvviTo.MSPrintDocument.FromAbi(thisPtr);

        /// <summary>
        /// Detach hands the native reference to the caller, who must later release it, for example
        /// through DisposeAbi. A null object yields a zero pointer.
        /// </summary>
        public static unsafe nint FromManaged(global::EvviTo.MSPrintDocument obj) => obj is not null ? CreateMarshaler2(obj).Detach() : global::System.IntPtr.Zero;

        /// <summary>
        /// The array helpers apply the single-object conversions to each element through the
        /// MarshalInterfaceHelper callbacks, so array and single-value conversion stay consistent.
        /// </summary>
        public static unsafe global::WinRT.MarshalInterfaceHelper<global::EvviTo.MSPrintDocument>.MarshalerArray CreateMarshalerArray(global::EvviTo.MSPrintDocument[] array) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.MSPrintDocument>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static unsafe (int length, nint data) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.MSPrintDocument>.GetAbiArray(box);
        public static unsafe global::EvviTo.MSPrintDocument[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.MSPrintDocument>.FromAbiArray(box, FromAbi);

        public static unsafe void CopyAbiArray(global::EvviTo.MSPrintDocument[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.MSPrintDocument>.CopyAbiArray(array, box, FromAbi);
        public static unsafe (int length, nint data) FromManagedArray(global::EvviTo.MSPrintDocument[] array) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.MSPrintDocument>.FromManagedArray(array, (o) => FromManaged(o));

        public static unsafe void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::EvviTo.MSPrintDocument>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.MSPrintDocument>.DisposeMarshalerArray(array);

        public static unsafe void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class MSPrintDocumentRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Builds the projected class directly from the inspectable's object reference, so the
        /// native object surfaces as an MSPrintDocument.
        /// </summary>
        public override object CreateInstance(global::WinRT.IInspectable inspectable) => new global::EvviTo.MSPrintDocument((global::WinRT.IObjectReference)inspectable.ObjRef);
    }
}
