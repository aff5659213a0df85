/*
 * Chooses the style for each appointment item in a Telerik schedule view. SelectStyle reads the
 * name of the appointment's one "Color" resource. When that name is non-empty, it builds a new
 * style whose Background is a solid brush of that colour made fully opaque; otherwise it falls
 * back to the base oriented selector. ConvertStringToColor separately turns six- or eight-digit
 * hex strings into opaque colours.
 */
using System;
using System.Linq;
using GalreRex.Organizer.Storage;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using System.Globalization;
using Microsoft.Practices.ServiceLocation;

namespace GalreRex.Calendar.Wpf
{
    public class AppointmentStyleSelector : OrientedAppointmentItemStyleSelector
    {
        public AppointmentStyleSelector ()
        {
        }

        /// <summary>
        /// Accepts "RRGGBB" or "AARRGGBB", with or without "#". Any alpha digits are skipped and
        /// the result is always opaque: "#80FF0000" gives start 2, R=FF, G=00, B=00, so opaque red.
        /// </summary>
        public Color ConvertStringToColor (string hex)
        {
            hex = hex.Replace ("#", "");
            int a = 255;
            byte r = 255;
            byte g = 255;
            byte b = 255;
            int start = 0;

            //handle ARGB strings (8 characters long)
            if (hex.Length == 8)
            {
                start = 2;
            }


            r = byte.Parse (hex.Substring (start, 2), System.Globalization.NumberStyles.HexNumber);
            g = byte.Parse (hex.Substring (start + 2, 2), System.Globalization.NumberStyles.HexNumber);
            b = byte.Parse (hex.Substring (start + 4, 2), System.Globalization.NumberStyles.HexNumber);
            return Color.FromArgb ((byte)a, r, g, b);
        }

        public override Style SelectStyle (object item, DependencyObject container, ViewDefinitionBase activeViewDefinition)
        {

            Appointment ap = item as Appointment;
            Style style = new Style ();
            // Single requires exactly one resource of type "Color"; none or several make it throw.
            string colorName = ap.Resources.Single (r => r.ResourceType == "Color").ResourceName;

            if (!string.IsNullOrEmpty (colorName))
            {
                // ColorConverter also accepts named colours, so a name like "Red" passes here;
                // the parsed colour is used with its alpha forced to opaque.
                var bgcolor = (Color)ColorConverter.ConvertFromString (colorName);
                var color = Color.FromArgb ((byte)255, bgcolor.R, bgcolor.G, bgcolor.B);
                style.Setters.Add (new Setter (System.Windows.Controls.Control.BackgroundProperty, new SolidColorBrush(color)));
                return style;

            }

            return base.SelectStyle (item, container, activeViewDefinition);
        }

    }
}
