namespace OfficeSuite.Organizer.App.Views.FileMenu;

using System.Windows;
using CommonServiceLocator;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Controls;

/// <summary>
/// Interaction logic for AccountSettingsView.xaml.
/// </summary>
public partial class AccountSettingsView : UserControlBase
{
    private readonly ILogger logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="AccountSettingsView"/> class with the specified logger.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    public AccountSettingsView(ILogger logger)
    {
        this.InitializeComponent();
        this.Loaded += (sender, args) => { };

        // When this view is created from XAML, the parameterless constructor resolves this logger
        // from the service locator, so the locator must be configured before the view is built.
        this.logger = logger;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AccountSettingsView"/> class.
    /// </summary>
    public AccountSettingsView()
        : this(ServiceLocator.Current.GetInstance<ILogger>())
    {
    }

    private void BrowserContextMenu_Opening()
    {
    }
}
