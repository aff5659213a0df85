/*
 * Supplies tool tips for calendar grid rows synchronously, wrapped in a completed task. Nested
 * rows that hold an appointment show its summary, while top-level rows and nested rows holding
 * other data show the row data itself. Elements without a virtual item get no tool tip.
 */
using System.Windows;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;

namespace OfficeSuite.Calendar.Wpf.ToolTips
{
    internal class CalendarGridViewAsyncToolTipProvider : IAsyncToolTipProvider
    {
        public Task<object?> GetToolTipAsync(FrameworkElement frameworkElement)
        {
            object? toolTip = null;

            if (frameworkElement?.DataContext is VirtualItem virtualItem)
            {
                if (virtualItem.Level != 0 && virtualItem.Data is AppointmentLightViewModel appointmentLight)
                {
                    toolTip = appointmentLight.Summary;
                }
                else
                {
                    toolTip = virtualItem.Data;
                }
            }

            return Task.FromResult(toolTip);
        }
    }
}
