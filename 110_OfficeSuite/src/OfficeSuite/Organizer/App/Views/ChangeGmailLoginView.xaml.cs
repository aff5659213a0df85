/*
 * Code-behind for a login view. Once the view is loaded with a ChangeGmailLoginViewModel as its
 * data context inside a window, it starts the view model's authentication without awaiting it.
 * Closing that window then calls Cancel on the view model. Any other data context, or no hosting
 * window, does nothing.
 */
using System.Windows;
using CommonServiceLocator;
using QuareFen;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Organizer.App.Views
{
    /// <summary>
    /// Class to display GMail login window
    /// </summary>
    public partial class ChangeGmailLoginView : UserControlBase
    {
        private readonly ILogger logger;

        public ChangeGmailLoginView()
            : this(ServiceLocator.Current.GetInstance<ILogger>())
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ChangeGmailLoginView(ILogger logger)
        {
            InitializeComponent();
            Loaded += OnLoaded;
            this.logger = logger;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is ChangeGmailLoginViewModel viewModel)
            {
                if (Window.GetWindow(this) is { } window)
                {
                    // Subscribing before Authenticate starts means that closing the window while
                    // authentication is still running reaches Cancel.
                    window.Closed += (o, args) =>
                    {
                        viewModel.Cancel();
                    };

                    viewModel.Authenticate().Forget(logger);
                }
            }
        }
    }
}
