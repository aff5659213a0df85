/*
 * Shows the appointments of one schedule group header for a single day in a mini popup, and keeps
 * that list in step with the header's item collection. On Loaded it writes the day, month and
 * weekday texts and lists proxies for the current appointments. It then subscribes add and remove
 * handlers that patch ListView.Items in place. Clicking an item selects the matching occurrence in
 * the surrounding CalendarScheduleView, while Up/Down keys and context menus outside the list are
 * suppressed.
 */
using CommonServiceLocator;
using OfficeSuite.Calendar.Wpf.Controls.ScheduleView;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Controls.Wpf.ArrowControls;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Calendar.Wpf.Views
{
    /// <summary>
    /// Works on a GroupHeader data context, and all of its content is built when the control loads,
    /// not in the constructor.
    /// </summary>
    internal class GroupHeaderMiniPopup : MiniPopupView
    {
        readonly ILocalizationService localizationService;
        /// <summary>
        /// Holds the live subscription to the group header's Items collection, which is created on
        /// each Loaded so the add and remove handlers stay reachable.
        /// </summary>
        private IBinding groupHeaderAppointmentsBinding;

        public GroupHeaderMiniPopup(ILocalizationService localizationService)
        {
            Loaded += GroupHeaderMiniPopup_Loaded;
            this.localizationService = localizationService;
        }

        /// <summary>
        /// Lets callers without injection create the popup by resolving the localization service
        /// from the global ServiceLocator.
        /// </summary>
        public GroupHeaderMiniPopup()
            : this(ServiceLocator.Current.GetInstance<ILocalizationService>())
        {
        }

        private void GroupHeaderMiniPopup_Loaded(object sender, RoutedEventArgs e)
        {
            // One culture is used for the month and weekday names, so both texts follow the
            // localization service and not the thread culture.
            var culture = localizationService.CultureInfo;
            var groupDateStart = this.GetParentArrowPopupTag<DateTime>();

            // Day is printed without padding, so the fifth of a month shows as 5.
            tbDay.Text = groupDateStart.Day.ToString();
            tbMonth.Text = groupDateStart.ToString("MMMM", culture);
            tbDayOfWeek.Text = culture.DateTimeFormat.GetDayName(groupDateStart.DayOfWeek);

            // WPF raises Loaded each time the control is reattached, so clearing first keeps a
            // repeated Loaded from listing the same appointments twice.
            ListView.Items.Clear();

            var groupHeader = DataContext as GroupHeader;
            var groupHeaderAppointments = groupHeader?.Items?.Cast<CalendarAppointment>();
            var groupHeaderAppointmentItems = groupHeader?.__AppointmentItems;

            // Proxies are built only when the header has at least one appointment and its
            // __AppointmentItems collection is set; otherwise the list stays empty until the add
            // handler supplies items.
            if (groupHeaderAppointments != null && groupHeaderAppointments.Any() && groupHeaderAppointmentItems != null)
            {
                var groupHeaderItemProxies = groupHeaderAppointments.GetAppointmentItemProxies(groupDateStart).ToList();
                AddItems(groupHeaderItemProxies);
            }
            groupHeaderAppointmentsBinding = groupHeader.BindCollection(g => g.Items)
                                                        .OnAdd(items =>
                                                        {
                                                            var addedAppointments = items?.OfType<CalendarAppointment>();
                                                            if (addedAppointments != null && addedAppointments.Any())
                                                            {
                                                                // Lazy query over the items already in the list; it
                                                                // runs inside the loop below, before AddItems, so it
                                                                // compares against what the list held when this
                                                                // batch arrived.
                                                                var existingAppointments = ListView.Items.OfType<AppointmentItemProxy>()
                                                                    .Select(p => p.Appointment)
                                                                    .OfType<CalendarAppointment>();

                                                                IEnumerable<AppointmentItemProxy> appointmentItems = addedAppointments.GetAppointmentItemProxies(groupDateStart);

                                                                var itemsToAdd = new List<AppointmentItemProxy>();

                                                                foreach (var appointmentItem in appointmentItems)
                                                                {
                                                                    // An appointment counts as already shown only when
                                                                    // both UniqueIdentifier and RecurrenceId match, so
                                                                    // an occurrence of the same series with a different
                                                                    // RecurrenceId is still added.
                                                                    if (appointmentItem.Appointment is CalendarAppointment appointment
                                                                        && !existingAppointments.Any(gha => gha.UniqueIdentifier == appointment.UniqueIdentifier && gha.RecurrenceId == appointment.RecurrenceId))
                                                                    {
                                                                        itemsToAdd.Add(appointmentItem);
                                                                    }
                                                                }

                                                                AddItems(itemsToAdd);
                                                            }
                                                        }).OnRemove(items =>
                                                        {
                                                            var removedAppointments = items?.OfType<CalendarAppointment>();
                                                            if (removedAppointments != null && removedAppointments.Any())
                                                            {
                                                                // Proxies are matched to removed appointments with
                                                                // Contains on the Appointment they wrap, and the
                                                                // matches are copied to a list first because
                                                                // removing while enumerating ListView.Items would
                                                                // break the enumeration.
                                                                var appointmentItemsToRemove = ListView.Items.OfType<AppointmentItemProxy>()
                                                                     .Where(p => removedAppointments.Contains(p.Appointment))
                                                                     .ToList();

                                                                foreach (var item in appointmentItemsToRemove)
                                                                {
                                                                    ListView.Items.Remove(item);
                                                                }
                                                            }
                                                        });

            // Focus goes to the list so keyboard input reaches the popup as soon as it opens.
            ListView.Focus();
        }

        protected override void AppointmentItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            SelectAppointmentItem((AppointmentItem)sender);
        }

        protected override void AppointmentItemKeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down are marked handled so these keys go no further along the route from an
            // appointment item; other keys pass through.
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                e.Handled = true;
            }
        }

        protected override void GridOnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (e.Source != ListView)
            {
                // To disble the context menu in the appointment area 
                e.Handled = true;
            }
        }

        /// <summary>
        /// Picks the occurrence whose master has the same UniqueIdentifier and whose Start equals
        /// the item's proxy Start, so for a recurring series only the clicked day is selected.
        /// </summary>
        private static void SelectAppointmentItem(AppointmentItem appointmentItem)
        {
            var calendarView = appointmentItem.GetVisualParent<CalendarScheduleView>();
            var appointment = (CalendarAppointment)appointmentItem.Appointment;

            // If no occurrence matches, FirstOrDefault yields null and SelectedAppointment is set
            // to null.
            var occurence = ((IOccurrenceIterationProvider)calendarView).GetOccurrences()
               .FirstOrDefault(o => ((IAppointmentData)o.Master).UniqueIdentifier == appointment.UniqueIdentifier
                    && o.Start == appointmentItem.DataItemProxy.Start);

            ((ScheduleViewBase)calendarView).SelectedAppointment = occurence;
            appointmentItem.Focus();
        }
    }
}
