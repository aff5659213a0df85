/*
 * Derives from RadCalendar and, on construction, replaces its culture with the one held by the
 * ILocalizationService that the service locator resolves.
 */
using OfficeSuite.Calendar.Controls.Wpf;
using Toolkit = OfficeSuite.Controls.Wpf;
using OfficeSuite.Controls.Wpf;
using OfficeSuite.Organizer.Wpf.Extensions;
using System.Globalization;
using CalendarControls = OfficeSuite.Calendar.Controls.Wpf;
using CommonServiceLocator;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf.Controls
{
    public class CustomCalendar : CalendarControls.RadCalendar
    {
        public CustomCalendar()
        {
            // The service must already be registered with the service locator, because the culture
            // is read once here when the control is constructed.
            this.Culture = GetCultureInfo();
        }

        private CultureInfo GetCultureInfo()
        {
            return ServiceLocator.Current.GetInstance<ILocalizationService>().CultureInfo;
        }
    }
}
