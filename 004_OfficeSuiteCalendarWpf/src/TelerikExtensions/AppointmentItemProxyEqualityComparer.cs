using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Calendar.Wpf.TelerikExtensions
{
    /// <seealso cref="System.Collections.Generic.IEqualityComparer{Telerik.Windows.Controls.ScheduleView.Occurrence}" />
    internal class AppointmentItemProxyEqualityComparer : System.Collections.Generic.IEqualityComparer<Telerik.Windows.Controls.ScheduleView.Occurrence>
    {
        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">The first object of type <see cref="T:Telerik.Windows.Controls.ScheduleView.Occurrence" /> to compare.</param>
        /// <param name="y">The second object of type <see cref="T:Telerik.Windows.Controls.ScheduleView.Occurrence" /> to compare.</param>
        /// <returns>true if the specified objects are equal; otherwise, false.</returns>
        public bool Equals(Occurrence x, Occurrence y)
        {
            if (x.Start.Equals(y.Start))
            {
                if (x.End.Equals(y.End))
                {
                    return x.Appointment.Equals(y.Appointment);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a hash code for the specified object.
        /// </summary>
        /// <param name="obj">The <see cref="T:Telerik.Windows.Controls.ScheduleView.Occurrence" /> for which a hash code is to be returned.</param>
        /// <returns>A hash code for the specified object.</returns>
        public int GetHashCode(Occurrence obj)
        {
            // The hash is consistent with Equals because it uses the same three fields. The
            // multiply can overflow and wrap without error in the default unchecked context.
            return obj.Start.GetHashCode() * 19 + obj.End.GetHashCode() + obj.Appointment.GetHashCode();
        }
    }
}
