/*
 * Code-behind for the title bar; once loaded, it pushes the current value of the print button's
 * Command binding source back into the button.
 */
using OfficeSuite.Organizer.Wpf.Controls;
using System.Windows;

namespace OfficeSuite.Organizer.App.Views
{
    /// <summary>
    /// Interaction logic for TitleBarView.xaml.cs
    /// </summary>
    public partial class TitleBarView : UserControlBase
    {
        public TitleBarView()
        {
            this.InitializeComponent();

            this.Loaded += TitleBarView_Loaded;
        }

        private void TitleBarView_Loaded(object sender, RoutedEventArgs e)
        {
            var commandExpSource = this.printButton.GetBindingExpression(Telerik.Windows.Controls.RadRibbonButton.CommandProperty);
            // A print button with no Command binding gives a null expression, and nothing is
            // refreshed.
            if (commandExpSource != null)
            {
                commandExpSource.UpdateTarget();
            }
        }
    }
}
