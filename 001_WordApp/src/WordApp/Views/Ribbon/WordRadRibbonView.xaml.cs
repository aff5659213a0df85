/*
 * Code-behind for the ribbon view; its constructor only builds the view from its markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace WordApp.Views.Ribbon
{
    /// <summary>
    /// Interaction logic for WordRadRibbonView.xaml
    /// </summary>
    public partial class WordRadRibbonView : MiraLor.Controls.Ribbon.OfficeRadRibbonView
    {
        public WordRadRibbonView()
        {
            this.InitializeComponent();
        }
    }
}
