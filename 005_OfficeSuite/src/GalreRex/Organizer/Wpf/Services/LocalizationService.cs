/*
 * Builds the display CultureInfo from the stored UI language and keeps its week settings in line
 * with application settings. The constructor picks the culture, swaps out calendars that break
 * date formatting and copies the system date and time patterns. It then applies the stored first
 * day of week and week rule, and subscribes for changes. Each change updates the culture and
 * raises property-changed through BindableBase.
 */
using MiraLor.Localization;
using OfficeSuite.Framework;
using OfficeSuite.Localization;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Settings;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace GalreRex.Organizer.Wpf.Services
{
    public class LocalizationService : BindableBase, ILocalizationService
    {
        private readonly ILogger logger;
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        private DayOfWeek firstDayOfWeek;
        private CalendarWeekRule firstWeekOfYear;

        public LocalizationService(ILogger logger, IUILanguageStore languageStore, IApplicationSettingsRepository applicationSettingsRepository)
        {
            this.logger = logger;
            this.applicationSettingsRepository = applicationSettingsRepository;
            // An empty code falls back to a clone of the thread UI culture, which gives a writable
            // copy for the edits below. Underscores become hyphens, so "pt_BR" becomes "pt-BR".
            LanguageCode = languageStore.GetLanguage().LangCode;
            // if the culture is empty in CreateSpecificCulture method then we obtain an Invariant culture
            CultureInfo = string.IsNullOrEmpty(LanguageCode) ? (CultureInfo)System.Threading.Thread.CurrentThread.CurrentUICulture.Clone() : CultureInfo.CreateSpecificCulture(LanguageCode.Replace("_", "-"));

            // Some culture's calendar (HijriCalendar, UmAlQuraCalendar) are thrown exceptions in DateTimeFormatInfo constructor
            if (CultureInfo.DateTimeFormat.Calendar is HijriCalendar || CultureInfo.DateTimeFormat.Calendar is UmAlQuraCalendar)
            {
                // The Arabic variant of the Gregorian calendar replaces the Hijri and Um Al Qura
                // calendars.
                CultureInfo.DateTimeFormat.Calendar = new GregorianCalendar(GregorianCalendarTypes.Arabic);
            }

            // read the time/date format from operating system (we can customize from settings)
            CultureInfo.DateTimeFormat.FirstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            // Only the language comes from the store. These patterns come from
            // CultureInfo.CurrentCulture, the current thread's formatting culture.
            CultureInfo.DateTimeFormat.FullDateTimePattern = CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern;
            CultureInfo.DateTimeFormat.LongDatePattern = CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
            CultureInfo.DateTimeFormat.LongTimePattern = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
            CultureInfo.DateTimeFormat.MonthDayPattern = CultureInfo.CurrentCulture.DateTimeFormat.MonthDayPattern;
            CultureInfo.DateTimeFormat.ShortDatePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            CultureInfo.DateTimeFormat.ShortTimePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            CultureInfo.DateTimeFormat.YearMonthPattern = CultureInfo.CurrentCulture.DateTimeFormat.YearMonthPattern;

            try
            {
                var calendarSettings = applicationSettingsRepository.Read<ICalendarSettings>();
                var firstDayOfWeek = calendarSettings.FirstDayOfWeek;
                // -1 means there is no explicit choice, so the first day copied from the system
                // above stays.
                if (firstDayOfWeek != -1)
                {
                    CultureInfo.DateTimeFormat.FirstDayOfWeek = (DayOfWeek)firstDayOfWeek;
                }

                FirstWeekOfYear = calendarSettings.FirstWeekOfYear;
                // Read back from the culture, so the property shows either the override or the
                // system value.
                FirstDayOfWeek = CultureInfo.DateTimeFormat.FirstDayOfWeek;

                // Changes arrive in CalendarSettings_PropertiesChanged, and the current
                // synchronization context is passed along with the handler.
                applicationSettingsRepository.SubscribeForNotifications<ICalendarSettings>(CalendarSettings_PropertiesChanged, SynchronizationContext.Current);
            }
            catch (Exception ex)
            {
                // The error is only logged. If reading the settings failed, the culture keeps the
                // system patterns and both properties keep their enum defaults, Sunday and
                // FirstDay.
                logger.LogError(ex);
            }
        }

        private void CalendarSettings_PropertiesChanged(IEnumerable<string> propertyNames)
        {
            // Only the settings named in the notification are read again. Other property names are
            // ignored.
            if (propertyNames.Any(p => p == nameof(ICalendarSettings.FirstDayOfWeek)))
            {
                FirstDayOfWeekChanged(applicationSettingsRepository.Read<ICalendarSettings>().FirstDayOfWeek);
            }

            if (propertyNames.Any(p => p == nameof(ICalendarSettings.FirstWeekOfYear)))
            {
                FirstWeekOfYear = applicationSettingsRepository.Read<ICalendarSettings>().FirstWeekOfYear;
            }
        }

        private void FirstDayOfWeekChanged(int firstDayOfWeek)
        {
            // -1 restores the first day of week of CultureInfo.CurrentCulture.
            var day = firstDayOfWeek == -1 ? CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek : (DayOfWeek)firstDayOfWeek;
            // The culture and the property are written only when the day actually changes.
            if (CultureInfo.DateTimeFormat.FirstDayOfWeek != day)
            {
                CultureInfo.DateTimeFormat.FirstDayOfWeek = day;
                FirstDayOfWeek = day;
            }
        }

        /// <summary>
        /// The day that is considered to be the first day of the week for the current culture
        /// </summary>
        public DayOfWeek FirstDayOfWeek
        {
            get => firstDayOfWeek;
            set => SetProperty(ref firstDayOfWeek, value);
        }

        /// <summary>
        /// The Windows regional setting for "First week of year"
        /// </summary>
        public CalendarWeekRule FirstWeekOfYear
        {
            get => firstWeekOfYear;
            set => SetProperty(ref firstWeekOfYear, value);
        }

        public string LanguageCode { get; }

        public CultureInfo CultureInfo { get; }

        /// <summary>
        /// The lookup goes through the shared LocalizersRegistry, and the stored language code is
        /// not passed to it.
        /// </summary>
        public string Localize(string key) => LocalizersRegistry.Localize(key);
    }
}
