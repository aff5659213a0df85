/*
 * Builds a small horizontal panel that describes an invitee's response state. It holds a localized
 * label, and states that sort before Pending in the enum also get an icon in front of it. New WPF
 * elements are created on every conversion, so each bound target gets its own panel. Icons come
 * from the application-wide DpiAwareImageLoader resource and texts come from OfficeStrings.
 */
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Enums;
using QuareFen.Wpf;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OfficeSuite.Calendar.Wpf.Converters;

public class AppointmentInviteeStateConverter : IValueConverter
{
    /// <summary>
    /// Looked up when the converter is constructed, so Application.Current must exist and hold a
    /// resource under this key. FindResource throws if the key is missing, and a resource of
    /// another type leaves the field null.
    /// </summary>
    private readonly DpiAwareImageLoader imageLoader = Application.Current.FindResource(nameof(DpiAwareImageLoader)) as DpiAwareImageLoader;

    public AppointmentInviteeStateConverter()
    {
    }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not AppointmentInviteeStateType state)
        {
            return Binding.DoNothing;
        }

        Label stateLabel = GetStateLabel(state);

        StackPanel resultContainer =
            new()
            {
                Orientation = Orientation.Horizontal,
            };

        // Only states ordered before Pending in the enum get an icon, so Pending and any later
        // state show the label alone.
        if (state < AppointmentInviteeStateType.Pending)
        {
            Image stateImage = GetStateImage(state);

            resultContainer.Children.Add(stateImage);
        }

        // The label is added after the image so that it appears to the right of the icon.
        resultContainer.Children.Add(stateLabel);

        return resultContainer;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }

    private Image GetStateImage(AppointmentInviteeStateType state)
    {
        string imageName;

        switch (state)
        {
            // Organizer and Accepted share the same accept icon, so only the label tells them
            // apart.
            case AppointmentInviteeStateType.Organizer:
                imageName = "m_accept";
                break;
            case AppointmentInviteeStateType.Accepted:
                imageName = "m_accept";
                break;
            case AppointmentInviteeStateType.Declined:
                imageName = "m_decline";
                break;
            case AppointmentInviteeStateType.Tentative:
                imageName = "m_tentative";
                break;
            default:
                imageName = "";
                break;
        }

        Image resultImage =
            new()
            {
                Source = imageLoader.LoadImage(imageName),
                HorizontalAlignment = HorizontalAlignment.Left,
            };

        return resultImage;
    }

    private Label GetStateLabel(AppointmentInviteeStateType state)
    {
        string? stateDescription;
        switch (state)
        {
            case AppointmentInviteeStateType.Organizer:
                stateDescription = OfficeStrings.OSM_Calendar_AppointmentInviteeState_Organizer;
                break;
            case AppointmentInviteeStateType.Accepted:
                stateDescription = OfficeStrings.OSM_Calendar_AppointmentInviteeState_Accepted;
                break;
            case AppointmentInviteeStateType.Declined:
                stateDescription = OfficeStrings.OSM_Calendar_AppointmentInviteeState_Declined;
                break;
            case AppointmentInviteeStateType.Tentative:
                stateDescription = OfficeStrings.OSM_Calendar_AppointmentInviteeState_Tentative;
                break;
            // Pending and any value not listed fall back to the pending text.
            default:
                stateDescription = OfficeStrings.OSM_Calendar_AppointmentInviteeState_Pending;
                break;
        }

        var resultLabel =
            new Label()
            {
                Content = stateDescription
            };

        return resultLabel;
    }
}
