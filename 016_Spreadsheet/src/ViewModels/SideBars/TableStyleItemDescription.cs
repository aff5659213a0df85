using ExcelLibInterop;
using OfficeSuite.Localization.Resources;
using Spreadsheet.Descriptors;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Spreadsheet.ViewModels.SideBars
{
    //Description for an table style entry for the grid.
    public class TableStyleItemDescription : INotifyPropertyChanged
    {
        private ImageSource _previewImage;
        private readonly string _builtInName;
        private int _groupNo = -1;

        public TableStyleItemDescription(string grp, int group, string internal_name_format, int style_no, StTableProperties table_props)
        {
            StyleNumber = style_no;
            Group = grp;
            _groupNo = group;

            // Group 0, style 0 is the "no style" entry. Its InternalName stays empty, so the
            // preview is requested with an empty name, but _builtInName still gives it an
            // automation id.
            if (group == 0 && style_no == 0)
            {
                Desription = OfficeStrings.excel_table_style_none;
                InternalName = "";
                _builtInName = "TableStyleNone";
            }
            else
            {
                // Example: group = 2, style_no = 1
                // Description = Medium 2
                // Internal name = TableStyleMedium2
                string sFormat = ExcelTableStyleDescriptor.GetDescription(group);
                // Groups other than 0 count styles from zero, while their display names start at
                // 1, so 1 is added; group 0 keeps style_no as it is. With group 2 and style_no 1
                // the name ends in 2.
                Desription = string.Format(sFormat, style_no + (group != 0 ? 1 : 0));

                // The internal Excel name is combined using the group of the style
                // and the counter of the style in the group.
                string internalName = string.Format(internal_name_format, style_no + (group != 0 ? 1 : 0));
                InternalName  = internalName;
                _builtInName = internalName;
            }

            TableProps = table_props;
            UpdatePreview();
        }

        // Constructor for custom table style entries
        public TableStyleItemDescription(string name, int custom_position, StTableProperties table_props)
        {
            Group = OfficeStrings.SheetsTableStyleCustomGroup;
            Desription = name;
            InternalName = name;
            CustomPosition = custom_position;
            _builtInName = $"TableStyleCustom{custom_position}";

            TableProps = table_props;
            UpdatePreview();
        }

        //Number of the style in the group (a TableStyleLight1 has number 0).
        public int StyleNumber { get; set; }

        //Name of the group.
        public string Group { get; set; }

        //Internal name of the style.
        public string InternalName { get; set; }

        //Description (exposed name) of the style.
        public string Desription { get; set; }

        /// <summary>
        /// for custom styles this has the position of the custom style in the list
        /// </summary>
        public int CustomPosition { get; }

        /// <summary>
        /// Only a CustomPosition above zero yields a custom id. Built-in entries keep the default
        /// 0, so a custom style at position 0 falls back to _builtInName, which that constructor
        /// sets from its position.
        /// </summary>
        public string AutomationId => CustomPosition > 0 ? $"TableStyleCustom{CustomPosition}Item" : _builtInName + "Item";

        //Preview image of the style.
        public ImageSource Image
        {
            get
            {
                return _previewImage;
            }
            set
            {
                // Compares references, so only a new image object raises PropertyChanged.
                if (value != _previewImage)
                {
                    _previewImage = value;
                    RaisePropertyChanged(@"Image");
                }
            }
        }

        internal StTableProperties TableProps { get; set; }

        //PropertyChanged event handler.
        public event PropertyChangedEventHandler PropertyChanged;

        //Raises the PropertyChanged event.
        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        internal void UpdatePreview()
        {
            if (TableProps != null)
            {
                // The preview is 80 by 56 and is drawn at the current DPI on both axes. When that
                // DPI changes, UpdatePreview must be called again.
                Image = ExcelLib.GetPreviewForTableStyle(new Size(80, 56), InternalName, QuareFen.Wpf.Utils.UIHelper.GetCurrentDPI(), QuareFen.Wpf.Utils.UIHelper.GetCurrentDPI(), TableProps);
            }
            else
            {
                // Without table properties the preview is cleared rather than left stale.
                Image = null;
            }
        }
    }
}
