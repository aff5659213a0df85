/*
 * Bridges the ILogger contract between managed code and native WinRT callers, in both directions.
 * Native calls arrive at the stdcall entry points. Each one finds the managed implementer from the
 * raw this pointer, converts the arguments, runs the call and turns any exception into an HRESULT.
 * Managed calls on a native object go the other way. The runtime casts the object to the internal
 * interface, whose explicit members fetch the object reference for ILogger and hand it to
 * ILoggerMethods. The vtable pointer is exposed through ILoggerMethods.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using WinRT;
using WinRT.Interop;

namespace ABI.EvviTo
{
    public static class ILoggerMethods
    {

        /// <summary>
        /// Exposes the interface's static vtable pointer under ILoggerMethods, so it can be reached
        /// from that class.
        /// </summary>
        public static nint AbiToProjectionVftablePtr { get; } = ILogger.AbiToProjectionVftablePtr;
    }
}

namespace ABI.EvviTo
{
    /// <summary>
    /// DynamicInterfaceCastableImplementation lets a WinRT object that does not itself implement
    /// EvviTo.ILogger be cast to it, with these default members serving the calls. The Guid gives
    /// the interface identity.
    /// </summary>
    [global::System.Runtime.InteropServices.DynamicInterfaceCastableImplementation]
    [Guid("87B86218-C578-54E9-9B44-B6F6715675D9")]
    internal interface ILogger : global::EvviTo.ILogger
    {
        static readonly nint AbiToProjectionVftablePtr;


        /// <summary>
        /// Native callers enter here. No exception may escape into unmanaged code, so every failure
        /// is caught and returned as an HRESULT, and 0 signals success.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedCallersOnly(CallConvs = new[] { typeof(global::System.Runtime.CompilerServices.CallConvStdcall) })]
        private static int Do_Abi_LogInfo_0(nint thisPtr, nint message)
        {
            try
            {
                // thisPtr is mapped back to the managed ILogger that was exposed to native code.
                // The native string handle is copied into a managed string before the call.
                ComWrappersSupport.FindObject<global::EvviTo.ILogger>(thisPtr).LogInfo(MarshalString.FromAbi(message));
            }
            catch (Exception __exception__)
            {
                // Stores the error details for the native caller before the HRESULT is returned,
                // so both describe the same exception.
                global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
                return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
            }
            return 0;
        }

        void global::EvviTo.ILogger.LogInfo(string message)
        {
            // Resolves the object reference for the ILogger interface on this WinRT object and
            // forwards the message through it to native code.
            ILoggerMethods.LogInfo(((global::WinRT.IWinRTObject)this).GetObjectReferenceForType(typeof(global::EvviTo.ILogger).TypeHandle), message);
        }

        /// <summary>
        /// LogWarning, LogError, LogDebug and LogTrace follow the same catch-and-return pattern as
        /// LogInfo; only the called method differs.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedCallersOnly(CallConvs = new[] { typeof(global::System.Runtime.CompilerServices.CallConvStdcall) })]
        private static int Do_Abi_LogWarning_1(nint thisPtr, nint message)
        {
            try
            {
                ComWrappersSupport.FindObject<global::EvviTo.ILogger>(thisPtr).LogWarning(MarshalString.FromAbi(message));
            }
            catch (Exception __exception__)
            {
                global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
                return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
            }
            return 0;
        }

        void global::EvviTo.ILogger.LogWarning(string message)
        {
            ILoggerMethods.LogWarning(((global::WinRT.IWinRTObject)this).GetObjectReferenceForType(typeof(global::EvviTo.ILogger).TypeHandle), message);
        }

        [System.Runtime.InteropServices.UnmanagedCallersOnly(CallConvs = new[] { typeof(global::System.Runtime.CompilerServices.CallConvStdcall) })]
        private static int Do_Abi_LogError_2(nint thisPtr, nint message)
        {
            try
            {
                ComWrappersSupport.FindObject<global::EvviTo.ILogger>(thisPtr).LogError(MarshalString.FromAbi(message));
            }
            catch (Exception __exception__)
            {
                global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
                return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
            }
            return 0;
        }

        void global::EvviTo.ILogger.LogError(string message)
        {
            ILoggerMethods.LogError(((global::WinRT.IWinRTObject)this).GetObjectReferenceForType(typeof(global::EvviTo.ILogger).TypeHandle), message);
        }

        [System.Runtime.InteropServices.UnmanagedCallersOnly(CallConvs = new[] { typeof(global::System.Runtime.CompilerServices.CallConvStdcall) })]
        private static int Do_Abi_LogDebug_3(nint thisPtr, nint message)
        {
            try
            {
                ComWrappersSupport.FindObject<global::EvviTo.ILogger>(thisPtr).LogDebug(MarshalString.FromAbi(message));
            }
            catch (Exception __exception__)
            {
                global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
                return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
            }
            return 0;
        }

        void global::EvviTo.ILogger.LogDebug(string message)
        {
            ILoggerMethods.LogDebug(((global::WinRT.IWinRTObject)this).GetObjectReferenceForType(typeof(global::EvviTo.ILogger).TypeHandle), message);
        }

        [System.Runtime.InteropServices.UnmanagedCallersOnly(CallConvs = new[] { typeof(global::System.Runtime.CompilerServices.CallConvStdcall) })]
        private static int Do_Abi_LogTrace_4(nint thisPtr, nint message)
        {
            try
            {
                ComWrappersSupport.FindObject<global::EvviTo.ILogger>(thisPtr).LogTrace(MarshalString.FromAbi(message));
            }
            catch (Exception __exception__)
            {
                global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
                return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
            }
            return 0;
        }

        void global::EvviTo.ILogger.LogTrace(string message)
        {
            ILoggerMethods.LogTrace(((global::WinRT.IWinRTObject)this).GetObjectReferenceForType(typeof(global::EvviTo.ILogger).TypeHandle), message);
        }

        [System.Runtime.InteropServices.UnmanagedCallersOnly(CallConvs = new[] { typeof(global::System.Runtime.CompilerServices.CallConvStdcall) })]
        private static unsafe int Do_Abi_get_LogTypes_5(nint thisPtr, global::EvviTo.LogType* value)
        {
            // The out value is zeroed before the call. If the getter throws, the native caller
            // still reads a defined default rather than leftover memory.
            global::EvviTo.LogType __value = default;
            *value = default;
            try
            {
                __value = ComWrappersSupport.FindObject<global::EvviTo.ILogger>(thisPtr).LogTypes;
                *(int*)value = (int)__value;
            }
            catch (Exception __exception__)
            {
                global::WinRT.ExceptionHelpers.SetErrorInfo(__exception__);
                return global::WinRT.ExceptionHelpers.GetHRForException(__exception__);
            }
            return 0;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        private static int Do_Abi_put_LogTypes_6(nint thisPtr, global::EvviTo.LogType value)
        {
            try
            {
                // The enum value received from native code is assigned to the managed implementer
                // as given.
                ComWrappersSupport.FindObject<global::EvviTo.ILogger>(thisPtr).LogTypes = value;
            }
            catch (Exception ex)
            {
                ExceptionHelpers.SetErrorInfo(ex);
                return ExceptionHelpers.GetHRForException(ex);
            }

            return 0;
        }
        /// <summary>
        /// Both accessors go through the ILogger object reference, so reading or writing LogTypes
        /// on a native object calls its get and put methods.
        /// </summary>
        global::EvviTo.LogType global::EvviTo.ILogger.LogTypes
        {
            get
            {
                return ILoggerMethods.get_LogTypes(((global::WinRT.IWinRTObject)this).GetObjectReferenceForType(typeof(global::EvviTo.ILogger).TypeHandle));
            }
            set
            {
                ILoggerMethods.set_LogTypes(((global::WinRT.IWinRTObject)this).GetObjectReferenceForType(typeof(global::EvviTo.ILogger).TypeHandle), value);
            }
        }
    }
}
