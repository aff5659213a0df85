/*
 * Acts as a drag source that lets every drag start and ignores every drag callback.
 * TryCatchOccurredException returns true for any exception passed to it.
 */
using OfficeSuite.DragAndDrop.Wpf;
using System;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.DragDrop
{
    public class CalendarAppointmentDragHandler : IDragSource
    {
        public bool CanStartDrag(IDragInfo dragInfo)
        {
            return true;
        }

        public void DragCancelled()
        {
        }

        public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
        {
        }

        public void Dropped(IDropInfo dropInfo)
        {
        }

        public void StartDrag(IDragInfo dragInfo)
        {
        }

        public bool TryCatchOccurredException(Exception exception)
        {
            return true;
        }
    }
}
