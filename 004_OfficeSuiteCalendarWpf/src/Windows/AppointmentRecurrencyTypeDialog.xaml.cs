using System;
using System.Windows;
using System.Windows.Input;
using MiraLor;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Calendar.Wpf.Windows;

public partial class AppointmentRecurrencyTypeDialog : DialogWindow2
{
    private readonly RadioButtonMessageBoxDialogResult dialogResult;

    public AppointmentRecurrencyTypeDialog()
    {
        InitializeComponent();

        // The result starts as None, so any close other than OK reads as Occurrence.
        dialogResult = new RadioButtonMessageBoxDialogResult()
        {
            MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult.None,
            SelectedRadioButtonIndex = 0
        };

        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        MessageBoxControl.IconKey = MessageBoxControl.IconKey = "question";

        // The first radio is checked by default, so a plain OK picks Series.
        FirstRadioButton.IsChecked = true;

        // The choices read as what they give: OK takes the whole series, the other button this occurrence. The second radio
        // stays hidden: no choice here splits a series, so it too would take the whole series.
        FirstRadioButton.Content = OfficeStrings.OSM_Calendar_AppointmentRecurringType_WholeSeries;
        SecondRadioButton.Visibility = Visibility.Collapsed;
        OKButton.Content = OfficeStrings.OSM_Calendar_AppointmentRecurringType_OK;
        CancelButton.Content = OfficeStrings.OSM_Calendar_AppointmentRecurringType_ThisOccurrence;
    }

    /// <summary>
    /// Cancel, Enter, closing the window and OK with no radio checked all leave the result None,
    /// which maps to Occurrence. Only OK with a checked radio yields a series choice.
    /// </summary>
    public RecurrenceMode DialogWithRadioResult
    {
        get
        {
            switch (dialogResult.MessageBoxResult)
            {
                case QuareFen.Wpf.Dialogs.MessageBoxResult.None:
                    {
                        return RecurrenceMode.Occurrence;
                    }
                case QuareFen.Wpf.Dialogs.MessageBoxResult.OK:
                    {
                        // Index 0 comes from FirstRadioButton and 1 from SecondRadioButton.
                        if (dialogResult.SelectedRadioButtonIndex == 0)
                        {
                            return RecurrenceMode.Series;
                        }
                        else
                        {
                            // A series is not split: the following occurrences are edited as the series.
                            return RecurrenceMode.Series;
                        }
                    }
                default:
                    throw new NotImplementedException($"Invalid {nameof(QuareFen.Wpf.Dialogs.MessageBoxResult)} value: {dialogResult}");
            }
        }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Enter closes as a cancel does and does not confirm the checked radio.
        if (e.Key == Key.Enter)
        {
            e.Handled = true;
            dialogResult.MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult.None;
            Close();
        }
        else
        {
            base.OnKeyDown(e);
        }
    }

    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
        // Reset first so that OK with neither radio checked falls back to None.
        dialogResult.MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult.None;

        if (FirstRadioButton.IsChecked.HasValue && FirstRadioButton.IsChecked.Value)
        {
            dialogResult.MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult.OK;
            dialogResult.SelectedRadioButtonIndex = 0;
        }
        else if (SecondRadioButton.IsChecked.HasValue && SecondRadioButton.IsChecked.Value)
        {
            dialogResult.MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult.OK;
            dialogResult.SelectedRadioButtonIndex = 1;
        }

        Close();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        dialogResult.MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult.None;
        Close();
    }

    public void Show(RecurrenceChoiceDialogMode mode)
    {
        // A mode outside the four listed leaves the message null.
        string messageString = null;
        switch (mode)
        {
            case RecurrenceChoiceDialogMode.Opening:
                messageString = OfficeStrings.OSM_Calendar_AppointmentRecurringTypeEditMessage;
                break;
            case RecurrenceChoiceDialogMode.Dragging:
                messageString = OfficeStrings.OSM_Calendar_AppointmentRecurringTypeMoveMessage;
                break;
            case RecurrenceChoiceDialogMode.Deleting:
                messageString = OfficeStrings.OSM_Calendar_AppointmentRecurringTypeDeleteMessage;
                break;
            case RecurrenceChoiceDialogMode.Resizing:
                messageString = OfficeStrings.OSM_Calendar_AppointmentRecurringTypeResizeMessage;
                break;
        }

        MessageBoxControl.Text = messageString;

        // This blocks until the window closes, so GetResult reflects the choice once Show returns.
        ShowDialog();
    }

    public override object GetResult()
    {
        return DialogWithRadioResult;
    }
}
