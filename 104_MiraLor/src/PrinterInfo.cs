/*
 * Holds display data for one printer for binding: names, attributes, description, status text and
 * an icon. Tooltip is computed from the full name, status and description. The status and
 * description setters re-raise Tooltip's change notification so bound tooltips refresh.
 */
using System.Windows.Media;
using QuareFen.Localization.Resources;
using Prism.Mvvm;

namespace MiraLor
{
    public class PrinterInfo : BindableBase
    {
        /// <summary>
        /// These three auto-properties raise no change notification, so set them before the object
        /// is bound.
        /// </summary>
        public string PrinterName { get; set; }
        public string PrinterFullName { get; set; }
        public string Attributes { get; set; }

        private string printerDescription;
        public string PrinterDescription
        {
            get
            {
                return printerDescription;
            }
            set
            {
                // SetProperty returns true only when the value actually changed, so Tooltip is
                // re-raised only in that case.
                if (SetProperty(ref printerDescription, value))
                {
                    RaisePropertyChanged(nameof(Tooltip));
                }
            }
        }

        private string tooltipStatus;
        public string TooltipStatus
        {
            get
            {
                return tooltipStatus;
            }
            set
            {
                if (SetProperty(ref tooltipStatus, value))
                {
                    RaisePropertyChanged(nameof(Tooltip));
                }
            }
        }

        private string statusDescription;
        public string StatusDescription
        {
            get
            {
                return statusDescription;
            }
            set
            {
                SetProperty(ref statusDescription, value);
            }
        }

        private ImageSource image;
        public ImageSource Image
        {
            get
            {
                return image;
            }
            set
            {
                SetProperty(ref image, value);
            }

        }

        public string Tooltip
        {
            get
            {
                // A newline is appended to the full name and to the status before formatting; a
                // null value contributes just the newline.
                return string.Format(SharedStrings.PrinterTooltipStatus,
                                    PrinterFullName + System.Environment.NewLine,
                                    TooltipStatus + System.Environment.NewLine,
                                    PrinterDescription);
            }
        }
    }
}
