/*
 * Lets the user pick a zoom factor from preset radio options (200, 100, 75, 50 and 25 percent) or
 * type a custom percentage, with the window acting as its own binding source. Every setter updates
 * the shared zoom and isCustomZoom fields and then raises change notifications for all derived
 * properties, which keeps the radios and the text box consistent. The factor is stored as a
 * fraction, so 100 percent is 1.0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using QuareFen.Wpf.Dialogs;


namespace Spreadsheet.Dialogs
{
    public partial class ZoomDialog : DialogWindow2, INotifyPropertyChanged
    {
        /// <summary>
        /// Keys double as name parts: UpdateAllProperties builds "Is" + key + "Zoom" from them, so
        /// each key must match one of the Is…Zoom properties below.
        /// </summary>
        private Dictionary<String, double> zooms = new Dictionary<string, double>
        {
            { "200", 2.0 },
            { "100", 1.0 },
            { "75", 0.75 },
            { "50", 0.5 },
            { "25", 0.25 },
        };
        private bool isCustomZoom;
        private double zoom;

        public ZoomDialog()
        {
            // Zoom is still 0 here, so no preset matches and the dialog starts in custom mode.
            isCustomZoom = !Is200Zoom && !Is100Zoom && !Is75Zoom && !Is50Zoom && !Is25Zoom;
            InitializeComponent();
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public double Zoom
        {
            get { return zoom;}
            set {
                if (zoom != value)
                {
                    zoom = value;
                    // Cleared first because IsZoom returns false while custom mode is set; custom
                    // mode is then kept only if no preset equals the new value, so 0.75 selects
                    // Is75Zoom.
                    isCustomZoom = false;
                    isCustomZoom = !Is200Zoom && !Is100Zoom && !Is75Zoom && !Is50Zoom && !Is25Zoom;
                    UpdateAllProperties();
                }
            }
        }

        public Boolean Is200Zoom { get { return IsZoom("200"); } set { if (value) SetZoom("200"); } }
        public Boolean Is100Zoom { get { return IsZoom("100"); } set { if (value) SetZoom("100"); } }
        public Boolean Is75Zoom { get { return IsZoom("75"); } set { if (value) SetZoom("75"); } }
        public Boolean Is50Zoom { get { return IsZoom("50"); } set { if (value) SetZoom("50"); } }
        public Boolean Is25Zoom { get { return IsZoom("25"); } set { if (value) SetZoom("25"); } }
        public Boolean IsCustomZoom {
            get { return isCustomZoom; }
            set
            {
                if (value != isCustomZoom)
                {
                    isCustomZoom = value;
                    this.UpdateAllProperties();
                }
            } 
        }
        /// <summary>
        /// Shows the factor as a whole percent, so 1.25 gives 125; setting 150 stores 1.5 and
        /// switches to custom mode.
        /// </summary>
        public Int32 ZoomText {
            get { return (int)Math.Round(zoom * 100.0); }
            set
            {
                if (value != ZoomText)
                {
                    zoom = value / 100.0;
                    IsCustomZoom = true;
                    UpdateAllProperties();
                }
            }
        }
  
        protected void OnPropertyChanged(string name) 
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void UpdateAllProperties()
        {
            foreach (String key in this.zooms.Keys)
            {
                OnPropertyChanged("Is" + key + "Zoom");
            }
            OnPropertyChanged("IsCustomZoom");
            OnPropertyChanged("ZoomText");
        }

        private void SetZoom(String zoom)
        {
            // Called only when a radio is checked; unchecking a radio applies nothing.
            this.zoom = zooms[zoom];
            isCustomZoom = false;
            this.UpdateAllProperties();
        }

        private Boolean IsZoom(String zoom)
        {
            // Compares exactly, so a factor that differs from a table value only by rounding
            // counts as custom.
            return !isCustomZoom && (this.zoom == zooms[zoom]);
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            Window window = this;
            if (window == null)
            {
                window = Parent as Window;
            }
            if (window != null)
            {
                // Setting DialogResult on a modal window closes it and reports true to the caller.
                window.DialogResult = new Nullable<Boolean>(true);
            }
        }
    }
}
