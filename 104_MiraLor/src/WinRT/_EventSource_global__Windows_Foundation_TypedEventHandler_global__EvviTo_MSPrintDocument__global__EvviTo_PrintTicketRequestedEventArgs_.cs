/*
 * Connects a WinRT event, whose handlers receive an EvviTo.MSPrintDocument sender and
 * PrintTicketRequestedEventArgs, to managed delegates. The base event source registers with the
 * native object through the add and remove function pointers given to the constructor, along with
 * an index. This subclass supplies two things: a marshaler that wraps each managed handler for
 * native code, and the per-event state object. That state returns one invoker delegate, which
 * forwards each native raise to the current combined target delegate.
 */
using System;

namespace WinRT
{
    internal sealed partial class _EventSource_global__Windows_Foundation_TypedEventHandler_global__EvviTo_MSPrintDocument__global__EvviTo_PrintTicketRequestedEventArgs_ : ABI.WinRT.Interop.EventSource<global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs>>
    {
        internal unsafe _EventSource_global__Windows_Foundation_TypedEventHandler_global__EvviTo_MSPrintDocument__global__EvviTo_PrintTicketRequestedEventArgs_(IObjectReference obj,
            delegate* unmanaged[Stdcall]<IntPtr, IntPtr, EventRegistrationToken*, int> addHandler,
            delegate* unmanaged[Stdcall]<IntPtr, EventRegistrationToken, int> removeHandler,
            int index) : base(obj, addHandler, removeHandler, index)
        {
            // Reading the static field forces the static constructor to run, so the generic
            // instantiation is initialized before any handler is marshaled.
            _ = initialized;
        }

        protected override ObjectReferenceValue CreateMarshaler(global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs> handler) =>
            ABI.Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs>.CreateMarshaler2(handler);

        /// <summary>
        /// Built from the raw native pointer and the index passed to the constructor.
        /// </summary>
        protected override ABI.WinRT.Interop.EventSourceState<global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs>> CreateEventSourceState() =>
            new EventState(ObjectReference.ThisPtr, Index);

        static _EventSource_global__Windows_Foundation_TypedEventHandler_global__EvviTo_MSPrintDocument__global__EvviTo_PrintTicketRequestedEventArgs_() => initialized = GenericTypeInstantiations.Windows_Foundation_TypedEventHandler_2_EvviTo_MSPrintDocument__EvviTo_PrintTicketRequestedEventArgs.EnsureInitialized();

        [WinRTExposedType]
        private sealed class EventState : ABI.WinRT.Interop.EventSourceState<global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs>>
        {
            public EventState(IntPtr obj, int index) : base(obj, index) { }

            protected override global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs> GetEventInvoke()
            {
                return new global::Windows.Foundation.TypedEventHandler<global::EvviTo.MSPrintDocument, global::EvviTo.PrintTicketRequestedEventArgs>((global::EvviTo.MSPrintDocument sender, global::EvviTo.PrintTicketRequestedEventArgs args) =>
                {
                    // Read once into a local; when every handler has been removed it is null and
                    // the raise does nothing.
                    var targetDelegate = TargetDelegate;
                    targetDelegate?.Invoke(sender, args);
                });
            }
        }
    }
}
