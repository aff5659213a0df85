/*
 * Lets the user choose which edges of the selection supply names, keeping every choice as a bit in
 * one mask that is read from the library when the dialog is built and handed back to it on OK. The
 * top row is bit 1, the real left column bit 2, the bottom row bit 4 and the real right column bit
 * 8. On a right-to-left sheet, the public LeftColumn and RightColumn map to the opposite real
 * bits, so the bound check boxes follow the sides as seen on screen. Only the public setters raise
 * PropertyChanged.
 */
using System.ComponentModel;
using System.Windows;
using QuareFen.Wpf.Dialogs;
using Spreadsheet.LibAsyncs;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for DefineNamesFromSelectionDialog.xaml
    /// </summary>
    public partial class DefineNamesFromSelectionDialog : DialogWindow2, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the flag bits. Bits not touched by any property keep whatever value the library
        /// returned.
        /// </summary>
        private uint _mask;

        public DefineNamesFromSelectionDialog()
        {
            InitializeComponent();
            // The dialog starts from the library's current flags rather than from an empty mask.
            _mask = ExcelLibInterop.ExcelLib.GetCreateNamesFromSelectionFlags();
            // Binds the markup directly to this window's own properties.
            DataContext = this;
        }

        public bool TopRow
        {
            get => (_mask & 1u) != 0;
            set
            {
                // Setting the same value changes nothing and raises no notification.
                if (value != TopRow)
                {
                    if (value)
                        _mask |= 1u;
                    else
                        _mask &= ~1u;
                    RaisePropertyChanged("TopRow");
                }
            }
        }

        private bool RealLeftColumn
        {
            get => (_mask & 2u) != 0;
            set
            {
                if (value != RealLeftColumn)
                {
                    if (value)
                        _mask |= 2u;
                    else
                        _mask &= ~2u;
                }
            }
        }

        public bool LeftColumn
        {
            // IsActiveSheetRtl is read on every access. For example, with mask 9 (bits 1 and 8) on
            // a right-to-left sheet, LeftColumn reads bit 8 and is true, while RightColumn reads
            // bit 2 and is false.
            get => ExcelLibInterop.ExcelLib.IsActiveSheetRtl ? RealRightColumn : RealLeftColumn;
            set
            {
                if (value != LeftColumn)
                {
                    if (ExcelLibInterop.ExcelLib.IsActiveSheetRtl)
                        RealRightColumn = value;
                    else
                        RealLeftColumn = value;

                    // Only LeftColumn is notified, because the two column properties use different
                    // bits.
                    RaisePropertyChanged("LeftColumn");
                }
            }
        }

        public bool RightColumn
        {
            get => ExcelLibInterop.ExcelLib.IsActiveSheetRtl ? RealLeftColumn : RealRightColumn;
            set
            {
                if (value != RightColumn)
                {
                    if (ExcelLibInterop.ExcelLib.IsActiveSheetRtl)
                        RealLeftColumn = value;
                    else
                        RealRightColumn = value;

                    RaisePropertyChanged("RightColumn");
                }
            }
        }

        public bool BottomRow
        {
            get => (_mask & 4u) != 0;
            set
            {
                if (value != BottomRow)
                {
                    if (value)
                        _mask |= 4u;
                    else
                        _mask &= ~4u;
                    RaisePropertyChanged("BottomRow");
                }
            }
        }

        private bool RealRightColumn
        {
            get => (_mask & 8u) != 0;
            set
            {
                if (value != RealRightColumn)
                {
                    if (value)
                        _mask |= 8u;
                    else
                        _mask &= ~8u;
                }
            }
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            // The result is set before the mask is passed on, together with a callback object for
            // the defined-names update.
            DialogResult = true;
            ExcelLibInterop.ExcelLib.CreateNamesFromSelection(_mask, new AsyncTaskCallbackUpdateDefinedNames());            
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
