namespace WinRT
{
    /// <summary>
    /// Module initializer helper for registering projected types from this assembly with CsWinRT.
    /// </summary>
    internal static class ProjectionInitializer
    {
        /// <summary>
        /// An initializer that will be run once when this module is first loaded.
        /// </summary>
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        public static void InitializeProjection()
        {
            global::WinRT.ComWrappersSupport.RegisterProjectionAssembly(typeof(ProjectionInitializer).Assembly);
        }
    }
}
namespace ABI.EvviTo
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.Specialized;
    using global::System.ComponentModel;
    using global::System.Diagnostics;
    using global::System.Linq;
    using global::System.Runtime.CompilerServices;
    using global::System.Runtime.InteropServices;

    using global::WinRT;
    using global::WinRT.Interop;

    using global::Windows.Foundation;
    using global::Windows.Foundation.Collections;

    using global::EvviTo;

    #nullable disable

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public struct PrintProgressInfo
    {
        public static global::WinRT.IObjectReference CreateMarshaler(global::EvviTo.PrintProgressInfo obj) => obj is not null ? global::WinRT.MarshalInspectable<global::EvviTo.PrintProgressInfo>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, global::ABI.EvviTo.IPrintProgressInfoMethods.IID, true) : null;
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::EvviTo.PrintProgressInfo obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2(obj, global::ABI.EvviTo.IPrintProgressInfoMethods.IID);

        public static nint GetAbi(global::WinRT.IObjectReference value) => value is not null ? global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value) : IntPtr.Zero;
        public static global::EvviTo.PrintProgressInfo FromAbi(nint thisPtr)
        {
            return global::EvviTo.PrintProgressInfo.FromAbi(thisPtr);
        }
        public static nint FromManaged(global::EvviTo.PrintProgressInfo obj) => obj is not null ? CreateMarshaler2(obj).Detach() : IntPtr.Zero;

        public static unsafe global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintProgressInfo>.MarshalerArray CreateMarshalerArray(global::EvviTo.PrintProgressInfo[] array) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintProgressInfo>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static (int length, nint data) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintProgressInfo>.GetAbiArray(box);
        public static unsafe global::EvviTo.PrintProgressInfo[] FromAbiArray(object box)
        {
            return global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintProgressInfo>.FromAbiArray(box, FromAbi);
        }
        public static unsafe void CopyAbiArray(global::EvviTo.PrintProgressInfo[] array, object box)
        {
            global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintProgressInfo>.CopyAbiArray(array, box, FromAbi);
        }
        public static unsafe (int length, nint data) FromManagedArray(global::EvviTo.PrintProgressInfo[] array) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintProgressInfo>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(global::WinRT.IObjectReference value) { global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value); }
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintProgressInfo>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintProgressInfo>.DisposeMarshalerArray(array);
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);

        public static unsafe void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class PrintProgressInfoRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        public override object CreateInstance(global::WinRT.IInspectable inspectable)
        {
            return new global::EvviTo.PrintProgressInfo(inspectable.ObjRef);
        }
    }

    #nullable disable

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public struct PrintTicketRequestedEventArgs
    {
        public static global::WinRT.IObjectReference CreateMarshaler(global::EvviTo.PrintTicketRequestedEventArgs obj) => obj is not null ? global::WinRT.MarshalInspectable<global::EvviTo.PrintTicketRequestedEventArgs>.CreateMarshaler<global::WinRT.Interop.IUnknownVftbl>(obj, global::ABI.EvviTo.IPrintTicketRequestedEventArgsMethods.IID, true) : null;
        public static global::WinRT.ObjectReferenceValue CreateMarshaler2(global::EvviTo.PrintTicketRequestedEventArgs obj) => global::WinRT.MarshalInspectable<object>.CreateMarshaler2(obj, global::ABI.EvviTo.IPrintTicketRequestedEventArgsMethods.IID);

        public static nint GetAbi(global::WinRT.IObjectReference value) => value is not null ? global::WinRT.MarshalInterfaceHelper<object>.GetAbi(value) : IntPtr.Zero;
        public static global::EvviTo.PrintTicketRequestedEventArgs FromAbi(nint thisPtr)
        {
            return global::EvviTo.PrintTicketRequestedEventArgs.FromAbi(thisPtr);
        }
        public static nint FromManaged(global::EvviTo.PrintTicketRequestedEventArgs obj) => obj is not null ? CreateMarshaler2(obj).Detach() : IntPtr.Zero;

        public static unsafe global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintTicketRequestedEventArgs>.MarshalerArray CreateMarshalerArray(global::EvviTo.PrintTicketRequestedEventArgs[] array) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintTicketRequestedEventArgs>.CreateMarshalerArray2(array, (o) => CreateMarshaler2(o));
        public static (int length, nint data) GetAbiArray(object box) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintTicketRequestedEventArgs>.GetAbiArray(box);
        public static unsafe global::EvviTo.PrintTicketRequestedEventArgs[] FromAbiArray(object box)
        {
            return global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintTicketRequestedEventArgs>.FromAbiArray(box, FromAbi);
        }
        public static unsafe void CopyAbiArray(global::EvviTo.PrintTicketRequestedEventArgs[] array, object box)
        {
            global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintTicketRequestedEventArgs>.CopyAbiArray(array, box, FromAbi);
        }
        public static unsafe (int length, nint data) FromManagedArray(global::EvviTo.PrintTicketRequestedEventArgs[] array) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintTicketRequestedEventArgs>.FromManagedArray(array, (o) => FromManaged(o));

        public static void DisposeMarshaler(global::WinRT.IObjectReference value) { global::WinRT.MarshalInspectable<object>.DisposeMarshaler(value); }
        public static void DisposeMarshalerArray(global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintTicketRequestedEventArgs>.MarshalerArray array) => global::WinRT.MarshalInterfaceHelper<global::EvviTo.PrintTicketRequestedEventArgs>.DisposeMarshalerArray(array);
        public static void DisposeAbi(nint abi) => global::WinRT.MarshalInspectable<object>.DisposeAbi(abi);

        public static unsafe void DisposeAbiArray(object box) => global::WinRT.MarshalInspectable<object>.DisposeAbiArray(box);
    }

    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class PrintTicketRequestedEventArgsRcwFactoryAttribute : global::WinRT.WinRTImplementationTypeRcwFactoryAttribute
    {
        public override object CreateInstance(global::WinRT.IInspectable inspectable)
        {
            return new global::EvviTo.PrintTicketRequestedEventArgs(inspectable.ObjRef);
        }
    }
}
namespace WinRT.GenericTypeInstantiations
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.Specialized;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Linq;
    using global::System.Runtime.InteropServices;

    using global::WinRT;
    using global::WinRT.Interop;

    using global::Windows.Foundation;
    using global::Windows.Foundation.Collections;

    using global::EvviTo;

    internal static partial class Windows_Foundation_TypedEventHandler_2_EvviTo_MSPrintDocument__EvviTo_PrintTicketRequestedEventArgs
    {
        public static bool EnsureInitialized()
        {
            return Initialized;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(global::System.Runtime.CompilerServices.CallConvStdcall) })]
        private static unsafe int Do_Abi_Invoke(nint thisPtr, nint sender, nint args)
        {
            try
            {
                global::ABI.Windows.Foundation.TypedEventHandlerMethods<global::EvviTo.MSPrintDocument, nint, global::EvviTo.PrintTicketRequestedEventArgs, nint>.Abi_Invoke(thisPtr, global::ABI.EvviTo.MSPrintDocument.FromAbi(sender), global::ABI.EvviTo.PrintTicketRequestedEventArgs.FromAbi(args));
            }
            catch (global::System.Exception __exception__)
            {
                global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
                return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
            }

            return 0;
        }
        private static bool Initialized { get; } = Init();
    }
}
namespace WinRT.GenericTypeInstantiations
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.Specialized;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Linq;
    using global::System.Runtime.InteropServices;

    using global::WinRT;
    using global::WinRT.Interop;

    using global::Windows.Foundation;
    using global::Windows.Foundation.Collections;

    internal static partial class Windows_Foundation_IAsyncActionWithProgress_1_EvviTo_PrintProgressInfo
    {
        public static bool EnsureInitialized()
        {
            return Initialized;
        }

        private static unsafe bool Init()
        {
            global::ABI.Windows.Foundation.IAsyncActionWithProgressMethods<global::EvviTo.PrintProgressInfo, nint>.InitRcwHelper(&put_Progress, &get_Progress, &put_Completed, &get_Completed);
            return true;
        }
        private static bool Initialized { get; } = Init();
    }
}
namespace WinRT.GenericTypeInstantiations
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.Specialized;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Linq;
    using global::System.Runtime.InteropServices;

    using global::WinRT;
    using global::WinRT.Interop;

    using global::Windows.Foundation;
    using global::Windows.Foundation.Collections;

    internal static partial class Windows_Foundation_AsyncActionProgressHandler_1_EvviTo_PrintProgressInfo
    {
        public static bool EnsureInitialized()
        {
            return Initialized;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(global::System.Runtime.CompilerServices.CallConvStdcall) })]
        private static unsafe int Do_Abi_Invoke(nint thisPtr, nint asyncInfo, nint progressInfo)
        {
            Windows_Foundation_IAsyncActionWithProgress_1_EvviTo_PrintProgressInfo.EnsureInitialized();
            try
            {
                global::ABI.Windows.Foundation.AsyncActionProgressHandlerMethods<global::EvviTo.PrintProgressInfo, nint>.Abi_Invoke(thisPtr, MarshalInterface<global::Windows.Foundation.IAsyncActionWithProgress<global::EvviTo.PrintProgressInfo>>.FromAbi(asyncInfo), global::ABI.EvviTo.PrintProgressInfo.FromAbi(progressInfo));
            }
            catch (global::System.Exception __exception__)
            {
                global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
                return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
            }

            return 0;
        }
        private static bool Initialized { get; } = Init();
    }
}
namespace WinRT.GenericTypeInstantiations
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.Specialized;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Linq;
    using global::System.Runtime.InteropServices;

    using global::WinRT;
    using global::WinRT.Interop;

    using global::Windows.Foundation;
    using global::Windows.Foundation.Collections;

    internal static partial class Windows_Foundation_AsyncActionWithProgressCompletedHandler_1_EvviTo_PrintProgressInfo
    {
        public static bool EnsureInitialized()
        {
            return Initialized;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(global::System.Runtime.CompilerServices.CallConvStdcall) })]
        private static unsafe int Do_Abi_Invoke(nint thisPtr, nint asyncInfo, global::Windows.Foundation.AsyncStatus asyncStatus)
        {
            Windows_Foundation_IAsyncActionWithProgress_1_EvviTo_PrintProgressInfo.EnsureInitialized();
            try
            {
                global::ABI.Windows.Foundation.AsyncActionWithProgressCompletedHandlerMethods<global::EvviTo.PrintProgressInfo, nint>.Abi_Invoke(thisPtr, MarshalInterface<global::Windows.Foundation.IAsyncActionWithProgress<global::EvviTo.PrintProgressInfo>>.FromAbi(asyncInfo), asyncStatus);
            }
            catch (global::System.Exception __exception__)
            {
                global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
                return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
            }

            return 0;
        }
        private static bool Initialized { get; } = Init();
    }
}
