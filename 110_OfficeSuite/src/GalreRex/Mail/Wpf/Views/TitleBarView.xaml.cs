/*
 * Once the title bar is loaded, re-reads the print button's Command binding from its source. This
 * makes the button pick up the command value available at that point.
 */
namespace GalreRex.Mail.Wpf.Views
{
    using System.Windows;
    using System.Windows.Data;

    using GalreRex.Mail.Wpf.Controls;
    using GalreRex.Mail.Wpf.Core;
    using GalreRex.Mail.Wpf.ViewModels;

    public partial class TitleBarView : UserControlBase
    {
        public TitleBarView()
        {
            InitializeComponent();
            this.Loaded += this.TitleBarView_Loaded;
        }

        private void TitleBarView_Loaded(object sender, RoutedEventArgs e)
        {
            BindingExpression bindingExpression = printButton.GetBindingExpression(Telerik.Windows.Controls.RadRibbonButton.CommandProperty);
            // The expression is null when the button's Command property has no binding, and then
            // nothing is refreshed.
            if (bindingExpression != null)
            {
                bindingExpression.UpdateTarget();
            }
        }
    }
}
