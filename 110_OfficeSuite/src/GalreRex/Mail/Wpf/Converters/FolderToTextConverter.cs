/*
 * Picks a folder's header text: SenderText when the title view option calculated for the folder is
 * Sender, otherwise RecipientText. Values that aren't a Folder give null.
 */
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.Core;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GalreRex.Mail.Wpf.Converters
{
    public class FolderToTextConverter : IValueConverter
    {
        /// <summary>
        /// preloaded strings in desired language
        /// </summary>
        private MiraLor.Localization.Localization localization;
        public FolderToTextConverter()
        {
            localization  = new MiraLor.Localization.Localization();
        }
        #region Implementation of IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var folder = value as Folder;
            if(folder == null)
            {
                return null;
            }
            // Calls the same calculation as MailMessageSummaryViewModelFactory, so the text
            // matches the title option that factory uses for the folder.
            if (MailMessageSummaryViewModelFactory.CalculateTitleViewOptions(folder) == TitleViewOption.Sender)
            {
                return this.SenderText;
            }
            return this.RecipientText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Both texts must be set from outside; if one is left unset, Convert returns null for that
        /// case even when the value is a valid Folder.
        /// </summary>
        public string SenderText { get; set; }
        public string RecipientText { get; set; }
        #endregion
    }
}
