/*
 * WPF user control whose only added member is CheckBoxMargin, a dependency property that the XAML
 * side can bind or style; the CLR wrapper only reads and writes the registered value.
 */
using QuareFen.Wpf.Utils;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace MiraLor.Controls.CustomSaveDialog.SpecificSaveDilaogControls
{
    /// <summary>
    /// Interaction logic for ReduceFileSizeControl.xaml
    /// </summary>
    public partial class ReduceFileSizeControl : System.Windows.Controls.UserControl
    {
        #region CheckBoxMarginProperty
        /// <summary>
        /// Registered without metadata, so the default is default(Thickness), which is zero on all
        /// four sides, and a change triggers no callback or layout flag.
        /// </summary>
        public static readonly DependencyProperty CheckBoxMarginProperty =
            DependencyProperty.Register("CheckBoxMargin", typeof(Thickness), typeof(ReduceFileSizeControl));

        #endregion //CheckBoxMarginProperty

        public ReduceFileSizeControl()
        {
            InitializeComponent();
        }

        public Thickness CheckBoxMargin
        {
            get { return (Thickness)GetValue(CheckBoxMarginProperty); }
            set { SetValue(CheckBoxMarginProperty, value); }
        }
    }
}
