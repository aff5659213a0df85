/*
 * Code-behind for a Fluent Ribbon built from its XAML markup, declaring an event that passes a
 * CalendarRibbonContextMenuType value to subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Fluent;

namespace OfficeSuite.Calendar.Wpf.Views.Appointments
{
    public partial class AppointmentRibbonBarView : Ribbon
    {
        public event EventHandler<CalendarRibbonContextMenuType>? ContextMenuItemOpened;

        public AppointmentRibbonBarView()
        {
            InitializeComponent();
        }
    }
}
