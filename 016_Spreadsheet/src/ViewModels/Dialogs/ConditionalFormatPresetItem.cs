/*
 * Wraps a conditional-format Format for display in a list and renders a small preview image of it
 * on demand. The constructor builds a private ConditionalFormatData around the format with a fixed
 * rule type and operator. On its first read, PreviewImage hands that data to ExcelLib with a 96x24
 * size, the current DPI and the main window's reading direction, then caches the result.
 */
using ExcelLibInterop;
using QuareFen.Wpf.Utils;
using System.Windows;
using System.Windows.Media;

/// <summary>
/// Spreadsheet.ViewModels.Dialogs - Read-only item for conditional format presets.
/// </summary>
namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// Read-only preset item exposed to the WPF UI.
    /// </summary>
    public class ConditionalFormatPresetItem
    {
        private readonly ConditionalFormatData previewData;
        private ImageSource previewImage;

        public ConditionalFormatPresetItem(Format format)
        {
            Format = format;
            // Format here receives the result of Clone, or null when the constructor got a null
            // format.
            previewData = new ConditionalFormatData
            {
                RuleType = (ECFRuleType)1,
                OperatorType = (ECFOperator)6,
                Format = format?.Clone()
            };
        }

        internal Format Format { get; }

        public ImageSource PreviewImage
        {
            get
            {
                // The image is rendered only once, so later DPI or flow-direction changes do not
                // update it.
                if (previewImage == null)
                {
                    previewImage = ExcelLib.GetPreviewForConditionalFormat(
                        new Size(96, 24),
                        previewData,
                        UIHelper.GetCurrentDPI(),
                        UIHelper.GetCurrentDPI(),
                        Application.Current.MainWindow?.FlowDirection == FlowDirection.RightToLeft);
                }

                return previewImage;
            }
        }
    }
}
