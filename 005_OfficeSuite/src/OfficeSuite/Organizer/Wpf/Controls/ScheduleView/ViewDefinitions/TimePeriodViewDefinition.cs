/*
 * Holds the bindable heading text for a schedule view's visible range. Subclasses call
 * OnVisibileRangeChanged with the new dates, and the abstract FormatVisibleRangeText turns them
 * into text using the localization service's culture. The result is stored in
 * CurrentVisibleRangeString, which raises PropertyChanged for bindings.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewDefinitions
{
    internal abstract class TimePeriodViewDefinition : BindableBase
    {
        private readonly ITimePeriodViewModel viewModel;
        private readonly ILocalizationService localizationService;

        /// <summary>
        /// Stays null until the first OnVisibileRangeChanged call.
        /// </summary>
        private string currentVisibleRangeString;

        protected TimePeriodViewDefinition(ITimePeriodViewModel viewModel, ILocalizationService localizationService)
        {
            this.localizationService = localizationService;
        }

        protected void OnVisibileRangeChanged(IEnumerable<DateOnly> visibleRange)
        {
            CurrentVisibleRangeString = FormatVisibleRangeText(localizationService.CultureInfo, visibleRange);
        }

        protected abstract string FormatVisibleRangeText(IFormatProvider formatInfo, IEnumerable<DateOnly> daysPeriod);

        public string CurrentVisibleRangeString
        {
            get => currentVisibleRangeString;
            // SetProperty raises PropertyChanged only when the text actually changes.
            set => SetProperty(ref currentVisibleRangeString, value);
        }
    }
}
