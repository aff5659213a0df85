using System;
using System.ComponentModel;
using ExcelLibInterop;
using System.Windows;
using System.Windows.Threading;
using OfficeSuite.Localization.Resources;
using Spreadsheet.Descriptors;
using DispatcherHelper = QuareFen.Wpf.Utils.UIHelper;
using QuareFen.Wpf.Utils;

namespace Spreadsheet.ViewModels.SideBars.PivotTables
{
    /// <summary>
    /// Encapsulates all necessary data for a pivot table style item
    /// </summary>
    public class PivotTableStyleItemDescription : INotifyPropertyChanged
    {
        /// <summary>
        /// The data used for generating the preview
        /// </summary>
        private PivotStyleUIData data;

        /// <summary>
        /// The data used for generating the preview
        /// </summary>
        private PivotGrandTotalsUIData grand_total_data;

        /// <summary>
        /// The data used for generating the preview
        /// </summary>
        private PivotSubtotalsUIData subtotal_data;


        /// <summary>
        /// The unscaled preview
        /// </summary>
        private System.Windows.Media.ImageSource preview_image;

        /// <summary>
        /// Tracks if the item should be updated
        /// </summary>
        private bool dirty = false;

        /// <summary>
        /// The group number
        /// </summary>
        int groupNo = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="internal_name_format">A string to be used for formatting the internal id string</param>
        /// <param name="style_no">The style index</param>
        public PivotTableStyleItemDescription(string Group, int group, string internal_name_format, int style_no, PivotStyleUIData data)
        {
            // Group is the display label used for grouping. group is the index 0, 1 or 2 used for
            // numbering and for the automation id.
            StyleNumber = style_no;
            this.Group = Group;
            this.data = data;
            groupNo = group;

            // The first light item stands for no style and gets a fixed description and an empty
            // internal name. Every other item uses one number in both strings; for example, group
            // 1 with style_no 0 gives 1.
            if (group == 0 && style_no == 0)
            {
                Desription = OfficeStrings.excel_pivot_table_style_none;
                InternalName = "";
            }
            else
            {
                // The group description is a format string, filled with the same number as the
                // internal name.
                string description = ExcelPivotTableStyleDescriptor.GetDescription(group);

                Desription = string.Format(description, style_no + (group==0?0:1));
                InternalName = string.Format(internal_name_format, style_no + (group == 0 ? 0 : 1));
            }
        }

        /// <summary>
        /// Updates the information used for the preview of the stye item
        /// </summary>
        /// <param name="data">The new style data</param>
        public void UpdateData(
            PivotStyleUIData data,
            PivotGrandTotalsUIData original_grand_totals_data,
            PivotSubtotalsUIData original_sub_totals_data)
        {
            this.data = data;
            this.grand_total_data = original_grand_totals_data;
            this.subtotal_data = original_sub_totals_data;
            UpdatePreview();
        }
        /// <summary>
        /// Gets / sets the style number,
        /// </summary>
        public int StyleNumber { get; set; }

        /// <summary>
        /// Gets / sets the style group
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Gets / sets the internal name of the embedded pivot style
        /// </summary>
        public string InternalName { get; set; }

        /// <summary>
        /// Gets / sets the description for the local pivot style
        /// </summary>
        public string Desription { get; set; }

        /// <summary>
        /// Gets / sets the automation id of this style, 
        /// </summary>
        public string AutomationId
        {
            get
            {
                // Style numbers stay below 100, so ids cannot collide across groups. For example,
                // dark style_no 4 gives pivotTableStyle204.
                return "pivotTableStyle" + (groupNo * 100 + StyleNumber).ToString();
            }
        }

        /// <summary>
        /// Gets / sets the preview image
        /// </summary>
        public System.Windows.Media.ImageSource Image
        {
            get
            {
                return preview_image;
            }
            set
            {
                if (value != preview_image)
                {
                    preview_image = value;
                    RaisePropertyChanged("Image");
                }
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Public event triggered when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Raises a property changed event.
        /// </summary>
        /// <param name="name">The name of the property that was modified</param>
        protected void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Posts a request to update the preview
        /// </summary>
        internal void UpdatePreview()
        {
            // Requests are coalesced: while a render is queued, further calls return at once. The
            // queued render reads the fields when it runs, so it draws the newest data.
            if (dirty)
                return;

            dirty = true;
            
            // Background priority runs the render after higher-priority dispatcher work such as
            // input.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate ()
            {
                Image = ExcelLib.GetPreviewForPivotTableStyle(new Size(80, 56), InternalName, DispatcherHelper.GetCurrentDPI(), DispatcherHelper.GetCurrentDPI(), data, grand_total_data);
                dirty = false;
            }));
        }
    }
}
