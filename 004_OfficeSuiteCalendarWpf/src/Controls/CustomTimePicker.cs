/*
 * Adapts the TimePicker so that Up and Down step through the clock's time list, wrapping at either
 * end unless RollOver is false. When the drop-down opens, it also scrolls the selected clock item
 * into view. KeyDown is overridden with an empty body so that only the preview handler reacts to
 * keys. Text that fails to parse falls back to the previous value. The key handlers and the
 * drop-down handler share no state beyond the picker's own SelectedTime and ClockItemsSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CalendarControls = OfficeSuite.Calendar.Controls.Wpf;
using Controls = OfficeSuite.Controls.Wpf;
using Input = System.Windows.Input;
using Primitives = System.Windows.Controls.Primitives;
using OfficeSuite.Controls.Wpf;

namespace OfficeSuite.Calendar.Wpf.Controls
{
    public class CustomTimePicker : CalendarControls.TimePicker
    {
        /// <summary>
        /// When true, stepping past the first or last item wraps to the other end; when false, the
        /// step does nothing there.
        /// </summary>
        public bool RollOver { get; set; } = true;

        static CustomTimePicker()
        {
            // Makes WPF look up a theme style keyed by CustomTimePicker rather than inheriting the
            // base picker's default style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTimePicker), new FrameworkPropertyMetadata(typeof(CustomTimePicker)));
        }

        public CustomTimePicker()
        {
            // Registered through WeakEventManager so the subscription does not hold a strong
            // reference from the event source to this handler.
            WeakEventManager<CalendarControls.TimePicker, RoutedEventArgs>.AddHandler(this, "DropDownOpened", new EventHandler<RoutedEventArgs>(this.OnDropDownOpened));
        }

        private void OnDropDownOpened(object sender, RoutedEventArgs e)
        {
            // The clock part is looked up in the template each time the drop-down opens; if it is
            // missing or nothing is selected, nothing happens.
            var clock = this.Template.FindName("PART_Clock", sender as FrameworkElement) as CalendarControls.DateTimePickerClock;
            if (clock != null && clock.SelectedIndex != -1)
            {
                var clockItem = clock.ItemContainerGenerator.ContainerFromIndex(clock.SelectedIndex) as CalendarControls.RadClockItem;
                if (clockItem != null)
                {
                    var cbScrollViewer = clock.GetScrollViewer();
                    
                    if (cbScrollViewer != null)
                    {
                        // need to set the CB viewer here because of the recycling
                        cbScrollViewer.ScrollToBottom(); // reset previous scroll position
                        // Scrolling to the bottom first means BringIntoView then scrolls up, so
                        // the selected item ends up at the top of the list.
                        clockItem.BringIntoView();
                    }
                }
            }
        }

        protected override void OnPreviewKeyDown(Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Input.Key.Up:
                    // Up is marked handled in every case, so the base picker never sees it, even
                    // when no time is selected.
                    e.Handled = true;
                    if (this.SelectedValue != null)
                    {
                        List<TimeSpan> memberListItemSource = this.ClockItemsSource.ToList();
                        // If the current time is not in the list, IndexOf returns -1, so Up falls
                        // to the RollOver branch and selects the last item.
                        int index = memberListItemSource.IndexOf(this.SelectedTime.Value);
                        if (index > 0)
                        {
                            this.SelectedTime = memberListItemSource.ElementAt(index - 1);
                        }
                        else if (RollOver)
                        {
                            this.SelectedTime = memberListItemSource.ElementAt(memberListItemSource.Count - 1);
                        }
                    }
                    break;

                case Input.Key.Down:
                    e.Handled = true;
                    if (this.SelectedValue != null)
                    {
                        List<TimeSpan> memberListItemSource = this.ClockItemsSource.ToList();
                        // With a five-item list, index 4 wraps to item 0 when RollOver is on, and
                        // an unlisted time (-1) selects item 0.
                        int index = memberListItemSource.IndexOf(this.SelectedTime.Value);
                        if (index < memberListItemSource.Count - 1)
                        {
                            this.SelectedTime = memberListItemSource.ElementAt(index + 1);
                        }
                        else if (RollOver)
                        {
                            this.SelectedTime = memberListItemSource.ElementAt(0);
                        }
                    }
                    break;
                default:
                    base.OnPreviewKeyDown(e);
                    break;
            }
        }

        /// <summary>
        /// The empty body keeps the base class's KeyDown logic from running.
        /// </summary>
        protected override void OnKeyDown(Input.KeyEventArgs e)
        {
        }

        protected override void OnParseDateTime(CalendarControls.ParseDateTimeEventArgs e)
        {
            base.OnParseDateTime(e);

            // On a failed parse, the previous value is restored instead of whatever the base left
            // in Result.
            if (!e.IsParsingSuccessful)
                e.Result = e.PreviousValue;
        }
    }
}
