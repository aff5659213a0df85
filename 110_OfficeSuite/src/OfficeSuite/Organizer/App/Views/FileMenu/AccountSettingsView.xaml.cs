/*
 * Code-behind for the account settings view that keeps a logger, passed in directly or resolved by
 * the parameterless constructor.
 */
using CefSharp;
using CommonServiceLocator;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Organizer.App.Views.FileMenu
{
    public partial class AccountSettingsView : UserControlBase
    {
        private readonly ILogger logger;

        public AccountSettingsView(ILogger logger)
        {
            this.InitializeComponent();

            this.Loaded += (sender, args) =>
            {
            };

            this.logger = logger;
        }

        /// <summary>
        /// Used when the view is created from XAML; ServiceLocator.Current must be configured
        /// before this runs.
        /// </summary>
        public AccountSettingsView()
            : this(ServiceLocator.Current.GetInstance<ILogger>())
        {
        }

        private void BrowserContextMenu_Opening()
        {
        }
    }
}
