// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls), which no registry serves here: only the members the suite calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A date picker on the WPF one. Text that does not parse goes through OnParseDateTime, whose
    /// Result becomes the selected date (none unless a subclass sets it).
    /// </summary>
    public class RadDatePicker : DatePicker
    {
        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            OnSelectionChanged(e);
        }

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
        }

        protected override void OnDateValidationError(DatePickerDateValidationErrorEventArgs e)
        {
            base.OnDateValidationError(e);
            var args = new ParseDateTimeEventArgs(false, SelectedDate);
            OnParseDateTime(args);
            SetCurrentValue(SelectedDateProperty, args.Result);
        }

        protected virtual void OnParseDateTime(ParseDateTimeEventArgs e)
        {
        }
    }

    public class ParseDateTimeEventArgs : EventArgs
    {
        public ParseDateTimeEventArgs(bool isParsingSuccessful, DateTime? previousValue)
        {
            IsParsingSuccessful = isParsingSuccessful;
            PreviousValue = previousValue;
        }

        public bool IsParsingSuccessful { get; }

        public DateTime? PreviousValue { get; }

        public DateTime? Result { get; set; }
    }
}
