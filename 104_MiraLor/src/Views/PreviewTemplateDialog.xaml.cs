/*
 * Code-behind for a template preview window built on TileWindow; it only loads its markup and has
 * no interface adapters or logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;


namespace MiraLor.Views
{
    /// <summary>
    /// Interaction logic for PreviewTemplateDialog.xaml
    /// </summary>
    public partial class PreviewTemplateDialog : TileWindow
    {
        public PreviewTemplateDialog()
        {
            this.InitializeComponent();
        }
    }
}
