/*
 * Mail viewer code-behind that, on each load, routes the main window's Print command to the
 * embedded mail viewer's print command, and holds its mail context in a dependency property.
 */
using System.Windows;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Mail.Wpf.Views;

/// <summary>
/// Interaction logic for MailViewerView.xaml
/// </summary>
public partial class MailViewerView
{
    public static readonly DependencyProperty MailViewContextProperty = DependencyProperty.Register(
        nameof(MailViewContext),
        typeof(MailViewContext),
        typeof(MailViewerView));

    public MailViewerView()
    {
        InitializeComponent();

        Loaded += MailViewerView_Loaded;
    }

    public MailViewContext MailViewContext
    {
        get => (MailViewContext)GetValue(MailViewContextProperty);
        set => SetValue(MailViewContextProperty, value);
    }

    private void MailViewerView_Loaded(object sender, RoutedEventArgs e)
    {
        var mainWindowCommands = WindowCommandsProvider.GetCommands(this);
        // When no window commands are available for this element, no binding is made.
        if (mainWindowCommands != null)
        {
            // The Loaded handler stays subscribed, so this view's earlier bindings are cleared
            // before binding again.
            CompositeCommandBindings.Clear(this);
            // The lambda reads the viewer's PrintCommand each time it is called, while the last
            // argument is the command held at binding time.
            CompositeCommandBindings.Bind(this,
                mainWindowCommands.Print,
                () => mailDetailsView.mailViewer.PrintCommand,
                mailDetailsView.mailViewer.PrintCommand);
        }
    }
}
