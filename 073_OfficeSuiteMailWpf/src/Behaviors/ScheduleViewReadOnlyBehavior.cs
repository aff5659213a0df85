/*
 * Makes a Telerik schedule view read-only. Each appointment check (save, edit, drag, resize,
 * delete) and the slot edit check returns false, whatever read-only settings, occurrence or slot
 * is passed in.
 */
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Mail.Wpf.Behaviors
{
    public class ScheduleViewReadOnlyBehavior : ReadOnlyBehavior
    {
        public override bool CanSaveAppointment(IReadOnlySettings readOnlySettings, IOccurrence occurrence)
        {
            return false;
        }

        public override bool CanEditAppointment(IReadOnlySettings readOnlySettings, IOccurrence occurrence)
        {
            return false;
        }

        public override bool CanDragAppointment(IReadOnlySettings readOnlySettings, IOccurrence occurrence)
        {
            return false;
        }

        public override bool CanResizeAppointment(IReadOnlySettings readOnlySettings, IOccurrence occurrence)
        {
            return false;
        }

        public override bool CanDeleteAppointment(IReadOnlySettings readOnlySettings, IOccurrence occurrence)
        {
            return false;
        }

        /// <summary>
        /// Slot edits are refused as well as appointment edits, so time slots can't be edited even
        /// where no appointment exists.
        /// </summary>
        public override bool CanEditSlot(IReadOnlySettings readOnlySettings, Slot slot)
        {
            return false;
        }
    }
}
