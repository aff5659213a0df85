/*
 * Code-behind for a login-change view. When the view loads with a ChangeGmailLoginViewModel as its
 * DataContext, it hooks the hosting window's Closed event, so closing the window by any route
 * calls Cancel on that view model.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.Wpf.Controls;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views
{
    public partial class ChangeGmailLoginView : UserControlBase
    {
        private readonly ILogger logger;

        /// <summary>
        /// Used when the view is built from XAML; it resolves the logger through the service
        /// locator.
        /// </summary>
        public ChangeGmailLoginView()
            : this(CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogger>())
        {
        }

        public ChangeGmailLoginView(ILogger logger)
        {
            InitializeComponent();
            Loaded += OnLoaded;
            this.logger = logger;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Checked once, on Loaded. A DataContext of another type, or one assigned later, is
            // not hooked.
            if (DataContext is ChangeGmailLoginViewModel viewModel)
            {
                var window = Window.GetWindow(this);
                if (window != null)
                {
                    window.Closed += (o, args) =>
                    {
                        viewModel.Cancel();
                    };
                }
            }
        }
    }
}
