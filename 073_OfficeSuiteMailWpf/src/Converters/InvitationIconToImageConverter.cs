/*
 * Maps an invitation response icon to an image loaded through the IImageLoader passed as the
 * converter parameter. A missing loader yields null, and so does the None icon, whose image key is
 * empty.
 */
namespace OfficeSuite.Mail.Wpf.Converters;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Organizer.Wpf.Enums;

public class InvitationIconToImageConverter : IValueConverter
{
    /// <summary>
    /// Each icon maps to an image key. An InfoIcon value absent from this table makes GetImage
    /// throw KeyNotFoundException.
    /// </summary>
    private Dictionary<InfoIcon, string> imageMap = new Dictionary<InfoIcon, string>
        {
            { InfoIcon.None, string.Empty },
            { InfoIcon.Accepted, "m_accept_response" },
            { InfoIcon.Info, "m_update_response" },
            { InfoIcon.Declined, "m_decline_response" },
            { InfoIcon.Tentative, "m_tentative_response" },
        };

    private string GetImage(InfoIcon icon)
    {
        var image = string.Empty;

        var imageMap = this.GetImageMap();
        return imageMap[icon];
    }

    private Dictionary<InfoIcon, string> GetImageMap()
    {
        return this.imageMap;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The unboxing cast requires an InfoIcon value; null or another type throws.
        var icon = (InfoIcon)value;

        var imageLoader = parameter as OfficeSuite.Framework.Wpf.IImageLoader;
        if (imageLoader != null)
        {
            var image = this.GetImage(icon);
            if (string.IsNullOrEmpty(image))
            {
                return null;
            }

            return imageLoader.LoadImage(image);
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
