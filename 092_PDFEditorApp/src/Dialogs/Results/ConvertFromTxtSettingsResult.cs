/*
 * Result of the text-conversion settings dialog. It is built either as a cancellation or as a
 * confirmed choice of font name, font size and encoding.
 */
using QuareFen.Framework.Wpf.DialogService;
using System.Text;

namespace PDFEditorApp.Dialogs.Results
{
    public class ConvertFromTxtSettingsResult : IDialogResult
    {
        /// <summary>
        /// Called with no argument, this means cancelled, and the font and encoding properties stay
        /// null.
        /// </summary>
        public ConvertFromTxtSettingsResult(bool isCancelled = true)
        {
            this.IsCancelled = isCancelled;
        }
          
        /// <summary>
        /// Supplying settings always clears IsCancelled.
        /// </summary>
        public ConvertFromTxtSettingsResult(string fontName, string fontSize, EncodingInfo encoding)
        {
            this.IsCancelled = false;
            this.FontName = fontName;
            this.FontSize = fontSize;
            this.Encoding = encoding;
        }

        public bool IsCancelled { get; }

        public string FontName { get; }

        public string FontSize { get; }

        public EncodingInfo Encoding { get; }
    }
}
