/*
 * Picks the day template for Today and Date calendar buttons and the default template for other
 * calendar buttons, and title-cases the button text on each selection.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Calendar.Controls.Wpf;
using OfficeSuite.Calendar.Wpf.ViewModels;

namespace OfficeSuite.Calendar.Wpf.Styles
{
    internal class DayButtonTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }

        public DataTemplate DayButtonTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CalendarButtonContent calendarButtonContent)
            {
                // Lowercasing first makes ToTitleCase rewrite all-caps text too, so "MON" becomes
                // "Mon"; the text is changed in place on every call.
                calendarButtonContent.Text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(calendarButtonContent.Text!.ToLower());

                switch (calendarButtonContent.ButtonType)
                {
                    case CalendarButtonType.Today:
                    case CalendarButtonType.Date:
                        return this.DayButtonTemplate;
                }

                return this.DefaultTemplate;
            }

            // Items that are not calendar buttons fall back to the base selector.
            return base.SelectTemplate(item, container);
        }
    }
}
