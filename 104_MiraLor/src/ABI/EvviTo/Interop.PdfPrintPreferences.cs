/*
 * Converts PdfPrintPreferences between the projected class and native interface pointers or object
 * references, for single values and arrays, and releases what those conversions create. The
 * attribute class turns an inspectable object reference back into a projected PdfPrintPreferences
 * instance.
 */
using WinRT;

namespace ABI.EvviTo
{
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public struct PdfPrintPreferences
    {
        /// <summary>
        /// Null in gives null out; a non-null object is wrapped as a reference to the interface
        /// identified by IPdfPrintPreferencesMethods.IID.
        /// </summary>
        public static unsafe global::WinRT.IObjectReference CreateMarshaler(global::EvviTo.PdfPrintPreferences obj) => obj is not null ? global::WinRT.MarshalInspectable<global::EvviTo.PdfPrintPreferences>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>((global::EvviTo.PdfPrintPreferences)obj, ABI.EvviTo.IPdfPrintPreferencesMethods.IID, true) : null;
        public static unsafe global::WinRT.ObjectReferenceValue CreateMarshaler2(global::EvviTo.PdfPrintPreferences obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2(obj, ABI.EvviTo.IPdfPrintPreferencesMethods.IID, true);
        /// <summary>
        /// Returns a zero pointer for a null reference instead of calling into the helper.
        /// </summary>
        public static nint GetAbi(global::WinRT.IObjectReference value) => value is not null ? global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value) : global::System.IntPtr.Zero;
        public static global::EvviTo.PdfPrintPreferences FromAbi(nint thisPtr) => global::EvviTo.PdfPrintPreferences.FromAbi(thisPtr);

        /// <summary>
        /// Detaching gives ownership of the native reference to the caller, which must release it
        /// later, for example with DisposeAbi; null becomes zero.
        /// </summary>
        public static unsafe nint FromManaged(global::EvviTo.PdfPrintPreferences obj) => obj is not null ? CreateMarshaler2(obj).Detach() : global::System.IntPtr.Zero;

        public static unsafe global::WinRT.MarshalInterfaceHelper<global::EvviTo.PdfPrintPreferences>.MarshalerArray CreateMarshalerArray(global::EvviTo.PdfPrintPreferences[] array) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PdfPrintPreferences>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static unsafe (int length, nint data) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PdfPrintPreferences>.GetAbiArray(box);
        /// <summary>
        /// Each native element is turned back into a managed object through FromAbi, the same path
        /// used for single values.
        /// </summary>
        public static unsafe global::EvviTo.PdfPrintPreferences[] FromAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PdfPrintPreferences>.FromAbiArray(box, FromAbi);

        public static unsafe void CopyAbiArray(global::EvviTo.PdfPrintPreferences[] array, object box) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PdfPrintPreferences>.CopyAbiArray(array, box, FromAbi);
        public static unsafe (int length, nint data) FromManagedArray(global::EvviTo.PdfPrintPreferences[] array) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PdfPrintPreferences>.FromManagedArray(array, (o) => FromManaged(o));

        /// <summary>
        /// Releases references made by CreateMarshaler; DisposeAbi is the counterpart for raw
        /// pointers returned by FromManaged.
        /// </summary>
        public static unsafe void DisposeMarshaler(global::WinRT.IObjectReference value) => global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value);
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::EvviTo.PdfPrintPreferences>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PdfPrintPreferences>.DisposeMarshalerArray(array);

        public static unsafe void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);
        public static void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class PdfPrintPreferencesRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        /// <summary>
        /// Wraps the inspectable's object reference in a new projected PdfPrintPreferences.
        /// </summary>
        public override object CreateInstance(global::WinRT.IInspectable inspectable) => new global::EvviTo.PdfPrintPreferences((global::WinRT.IObjectReference)inspectable.ObjRef);
    }
}
