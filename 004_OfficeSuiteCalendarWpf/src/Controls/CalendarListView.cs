using System;
using System.Collections;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Calendar.Wpf.Controls
{
    /// <summary>
    /// The list of the calendar's search results: the organizer's virtual list view, telling its
    /// view when the list it shows is replaced.
    /// </summary>
    public class CalendarListView : OrganizerListView2
    {
        public event EventHandler? ItemSourceChanged;

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            ItemSourceChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
