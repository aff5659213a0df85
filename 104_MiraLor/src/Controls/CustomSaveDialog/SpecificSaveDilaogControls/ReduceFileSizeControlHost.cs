/*
 * Windows Forms wrapper that places the WPF control inside an ElementHost. Construction first
 * forces a WPF layout pass. It then sizes the host and itself from the control's laid-out size
 * multiplied by the current DPI scale factor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.Integration;
using System.Windows;
using System.Windows.Markup;
using System.Xaml;
using QuareFen.Wpf.Utils;

namespace MiraLor.Controls.CustomSaveDialog.SpecificSaveDilaogControls
{
    public class ReduceFileSizeControlHost : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        private ElementHost elementHost;
        private ReduceFileSizeControl reduceFileSizeControl;
        public ReduceFileSizeControlHost()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes come from ActualWidth and ActualHeight scaled to pixels; for example, 200 by 120
        /// at a factor of 1.5 gives a 300 by 180 host.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost = new ElementHost();
            this.reduceFileSizeControl = new ReduceFileSizeControl();
            ForceAdditionalCntrlLayout(this.reduceFileSizeControl);

            this.SuspendLayout();

            this.elementHost.Size = new System.Drawing.Size(
                Convert.ToInt32(this.reduceFileSizeControl.ActualWidth * UIHelper.GetCurrentDPIScaleFactor()),
                Convert.ToInt32(this.reduceFileSizeControl.ActualHeight * UIHelper.GetCurrentDPIScaleFactor()));

            this.elementHost.Child = this.reduceFileSizeControl;
            this.Controls.Add(this.elementHost);
            this.Size = new System.Drawing.Size(this.elementHost.Width, this.elementHost.Height);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Measuring with unbounded space and then arranging at the desired size fills ActualWidth
        /// and ActualHeight before any window is shown; without it they read zero, collapsing the
        /// host.
        /// </summary>
        private void ForceAdditionalCntrlLayout(object element)
        {
            FrameworkElement el = element as FrameworkElement;
            if (el != null)
            {
                el.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                el.Arrange(new Rect(new System.Windows.Point(0, 0), el.DesiredSize));
            }
        }
    }
}
