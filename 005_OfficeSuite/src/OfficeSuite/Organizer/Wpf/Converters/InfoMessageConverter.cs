/*
 * Turns an InfoMessageData into display text. Its Message key picks a template from MessagesMap,
 * and ConvertParam fills in up to two format parameters, resolving InfoMessageParam values through
 * MessageParametersMap. Any other input value becomes an empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models;

namespace OfficeSuite.Organizer.Wpf.Converters
{

    public class InfoMessageConverter : IValueConverter
    {
        public InfoMessageDictionary MessagesMap
        {
            get;
            set;
        }

        public InfoMessageParametersDictionary MessageParametersMap
        {
            get;
            set;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is InfoMessageData))
            {
                return string.Empty;
            }

            var infoMessageData = (InfoMessageData) value;

            var infoMessageText = MessagesMap [infoMessageData.Message];

            // Only counts of one and two are formatted; with none, or with three or more, the
            // template is returned as is, placeholders included.
            switch (infoMessageData.FormatParams.Count)
            {
                case 1:
                    return string.Format(infoMessageText.Text, ConvertParam(infoMessageData.FormatParams [0]));
                case 2:
                    return string.Format(infoMessageText.Text, ConvertParam(infoMessageData.FormatParams [0]), ConvertParam(infoMessageData.FormatParams [1]));
            }

            return infoMessageText.Text;
        }

        private string ConvertParam(Object paramValue)
        {
            if (paramValue == null)
            {
                return string.Empty;
            }
			
			// Non-parameter values are used only if they are strings; any other type becomes null
			// here, which string.Format prints as empty.
			if (!(paramValue is InfoMessageParam))
            {
                return paramValue as string;
            }

            var infoMessageParam = (InfoMessageParam) paramValue;

            // A parameter with no entry in the map yields an empty string rather than an error.
            if (MessageParametersMap.ContainsKey(infoMessageParam))
            {
                return MessageParametersMap [infoMessageParam].Text;
            }

            return string.Empty;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
