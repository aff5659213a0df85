/*
 * Lets the mouse wheel change the displayed period: scrolling down (negative Delta) moves forward,
 * scrolling up moves back, and a zero Delta does nothing.
 */
using System.Windows.Input;

namespace OfficeSuite.Calendar.Wpf.Controls
{
    public class MiniCalendar : CustomCalendar
    {
        public MiniCalendar()
        {
            this.MouseWheel += MiniCalendar_MouseWheel;
        }

        private void MiniCalendar_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if(e.Delta < 0)
            {
                MoveNext();
            }
            else if (e.Delta > 0)
            {
                MovePrev();
            }
        }
    }
}
