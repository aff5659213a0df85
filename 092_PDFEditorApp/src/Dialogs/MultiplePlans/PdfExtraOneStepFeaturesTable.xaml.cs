/*
 * A user control for a one-step features table whose only bindable setting is RowHeight, an int
 * that defaults to 28.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFEditorApp.Dialogs.MultiplePlans
{
    public partial class PdfExtraOneStepFeaturesTable : UserControl
    {
        /// <summary>
        /// Registered the same way, and with the same default of 28, as
        /// PdfExtraFeaturesRows.RowHeight, but the two are separate properties and setting one
        /// leaves the other unchanged.
        /// </summary>
        public static readonly DependencyProperty RowHeightProperty =
            DependencyProperty.Register(
                nameof(RowHeight),
                typeof(int),
                typeof(PdfExtraOneStepFeaturesTable),
                new PropertyMetadata(28));

        public PdfExtraOneStepFeaturesTable()
        {
            InitializeComponent();
        }

        public int RowHeight
        {
            get { return (int)GetValue(RowHeightProperty); }
            set 
            { 
                SetValue(RowHeightProperty, value); 
            }
        }
    }
}
