using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows;

namespace OfficeSuite.DragAndDrop.Wpf
{
    /// <summary>A handler that decides whether a drag starts and what data it carries.</summary>
    public interface IDragSource
    {
        bool CanStartDrag(IDragInfo dragInfo);

        void StartDrag(IDragInfo dragInfo);

        void Dropped(IDropInfo dropInfo);

        void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo);

        void DragCancelled();

        /// <summary>True when the handler has dealt with an exception thrown by the drag.</summary>
        bool TryCatchOccurredException(Exception exception);
    }

    /// <summary>What a drag starts from, and the data and effects that its source sets.</summary>
    public interface IDragInfo
    {
        IEnumerable SourceItems { get; }

        UIElement VisualSource { get; }

        object DataObject { get; set; }

        DragDropEffects Effects { get; set; }
    }

    /// <summary>Where a drag ends.</summary>
    public interface IDropInfo
    {
    }

    public static class DefaultDragHandler
    {
        /// <summary>DRAGDROP_E_CONCURRENT_DRAG_ATTEMPTED: a drag was started while another one runs.</summary>
        private const int ConcurrentDragAttempted = unchecked((int)0x80040103);

        public static bool IsDragAlreadyInProgress(Exception exception)
            => exception is COMException comException && comException.ErrorCode == ConcurrentDragAttempted;
    }

    public static class DataObjectExtensions
    {
        /// <summary>The data stored under <paramref name="format"/> when it is a <typeparamref name="T"/>, else default.</summary>
        public static T GetData<T>(this IDataObject dataObject, string format)
            => dataObject.GetData(format) is T data ? data : default;
    }
}
