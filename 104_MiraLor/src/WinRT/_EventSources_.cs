/*
 * Connects a native WinRT event with an MSPrintDocument sender and PrintTicketRequestedEventArgs
 * to managed handlers of the matching TypedEventHandler type. The outer class passes the caller's
 * native add and remove function pointers to the generic EventSource, and overrides its hooks for
 * marshaling a handler and creating per-event state. The nested EventState holds the managed
 * delegate and forwards each native raise to it.
 */
using ABI.WinRT.Interop;
using Microsoft.Web.WebView2.Core;
using System;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Foundation;
using Windows.Foundation.Metadata;

namespace WinRT
{
    internal sealed partial class _EventSource_global__Windows_Foundation_TypedEventHandler_global__EvviTo_MSPrintDocument__global__EvviTo_PrintTicketRequestedEventArgs_ : EventSource<global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs>>
    {
        private static readonly bool initialized;

        static _EventSource_global__Windows_Foundation_TypedEventHandler_global__EvviTo_MSPrintDocument__global__EvviTo_PrintTicketRequestedEventArgs_()
        {
            // Runs the setup for this generic TypedEventHandler instantiation once per type,
            // before any instance is built.
            initialized = global::WinRT.GenericTypeInstantiations.Windows_Foundation_TypedEventHandler_2_EvviTo_MSPrintDocument__EvviTo_PrintTicketRequestedEventArgs.EnsureInitialized();
        }

        internal unsafe _EventSource_global__Windows_Foundation_TypedEventHandler_global__EvviTo_MSPrintDocument__global__EvviTo_PrintTicketRequestedEventArgs_(IObjectReference obj, delegate* unmanaged[Stdcall]<IntPtr, IntPtr, EventRegistrationToken*, int> addHandler, delegate* unmanaged[Stdcall]<IntPtr, EventRegistrationToken, int> removeHandler, int index) : base(obj, addHandler, removeHandler, index)
        {
            // Reads the flag so construction is tied to the static setup; the value is discarded.
            _ = initialized;
        }

        protected override ObjectReferenceValue CreateMarshaler(Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs> handler)
        {
            // Wraps the managed handler in an object reference through this delegate type's ABI
            // marshaler, for the native add call.
            return global::ABI.Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs>.CreateMarshaler2(handler);
        }

        protected override EventSourceState<Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs>> CreateEventSourceState()
        {
            // Keys the state on the native object pointer and the event index from the base,
            // giving each native event slot its own state.
            return new EventState(base.ObjectReference.ThisPtr, base.Index);
        }

        [global::WinRT.WinRTExposedType]
        private sealed class EventState : EventSourceState<global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs>>
        {
            public EventState(IntPtr obj, int index) : base(obj, index)
            {

            }
            /// <inheritdoc />
            protected override global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs> GetEventInvoke()
            {
                // The lambda reads TargetDelegate on every raise instead of capturing it, so
                // handlers added or removed later are seen.
                return (global::EvviTo.MSPrintDocument sender, global::EvviTo.PrintTicketRequestedEventArgs args) =>
                {
                    var handler = this.TargetDelegate;
                    // With no subscribed handler, the raise is dropped without error.
                    if (handler is null)
                    {
                        return;
                    }
                    handler(sender, args);
                };
            }
            private void InvokeHandler(global::EvviTo.MSPrintDocument sender, global::EvviTo.PrintTicketRequestedEventArgs args)
            {
                // Applies the same null check and forwarding as the lambda above.
                var handler = this.TargetDelegate;
                if (handler is null)
                {
                    return;
                }
                handler(sender, args);
            }
        }
    }
}
