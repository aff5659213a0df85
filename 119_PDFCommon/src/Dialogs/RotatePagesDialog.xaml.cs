/*
 * Code-behind for a dialog whose layout and behaviour come from its XAML; the constructor only
 * loads that markup.
 */
using MiraLor;
using MiraLor.Controls;
using QuareFen.Wpf.Dialogs;
using PDF.Controls;
using System.Windows;
using System.Windows.Controls;

namespace PDFCommon.Dialogs
{
    public partial class RotatePagesDialog : DialogWindow
    {
        public RotatePagesDialog()
        {
            InitializeComponent();
        }
    }
}
