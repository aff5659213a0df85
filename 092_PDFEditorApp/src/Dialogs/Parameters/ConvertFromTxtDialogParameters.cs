/*
 * Holds the inputs for converting a text file: source and target paths, font name, font size and
 * text encoding. The constructor sets each one, and none can change afterwards.
 */
using QuareFen.Framework.Wpf.DialogService;
using System.Text;

namespace PDFEditorApp.Dialogs.Parameters
{
    public class ConvertFromTxtDialogParameters : IDialogParameters
    {
        public ConvertFromTxtDialogParameters(string sourceFilePath, string targetFilePath, string fontName, string fontSize, EncodingInfo encoding)
        {
            this.SourceFilePath = sourceFilePath;
            this.TargetFilePath = targetFilePath;
            this.FontName = fontName;
            this.FontSize = fontSize;
            this.Encoding = encoding;
        }

        public string SourceFilePath { get; }

        public string TargetFilePath { get; }

        public string FontName { get; }

        /// <summary>
        /// The font size stays the string it was given; nothing here parses or checks it.
        /// </summary>
        public string FontSize { get; }

        public EncodingInfo Encoding { get; }
    }
}
