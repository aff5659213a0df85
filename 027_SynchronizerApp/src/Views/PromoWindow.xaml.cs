/*
 * Code-behind for the promo window: it loads its XAML and declares itself an IDialogWindow for the
 * dialog service.
 */
using MiraLor;
using QuareFen.Framework.Wpf.DialogService;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

#nullable enable

namespace SynchronizerApp.Views
{
    /// <summary>
    /// Interaction logic for PromoWindow.xaml
    /// </summary>
    public partial class PromoWindow : TileWindow, IDialogWindow
    {
        public PromoWindow()
        {
            InitializeComponent();
        }
    }
}
