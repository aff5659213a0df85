/*
 * Asks whether to make the application a default handler. Yes registers it as the default app
 * under RegisteredAppName or, when DefaultFileExtension is set, for that single extension. No just
 * closes the dialog. DontAskAgain is false when the box is unchecked or indeterminate.
 */
using System;
using System.Windows;
using QuareFen.Wpf.Dialogs;
using Action = System.Action;

namespace MiraLor.Controls.Dialogs;

public partial class DefaultAppDialog : DialogWindow2
{
    public DefaultAppDialog()
    {
        InitializeComponent();
    }

    public string Message
    {
        get => xMessage.Text;
        set => xMessage.Text = value;
    }

    public string RegisteredAppName { get; set; }
    public string DefaultFileExtension { get; set; }

    public bool DontAskAgain
    {
        get => xDontAskAgain.IsChecked.GetValueOrDefault();
        set => xDontAskAgain.IsChecked = value;
    }

    private void ButtonYesClick(object sender, RoutedEventArgs e)
    {
        try
        {
            if (string.IsNullOrEmpty(DefaultFileExtension))
            {
                var handler = new MiraLor.Utils.DefaultAppService();
                handler.SetDefaultApp(RegisteredAppName);
                Close();
            }
            else
            {
                // In this branch the dialog closes before the association is made, while the other
                // branch closes afterwards. Errors in either branch are caught, and the user sees
                // nothing.
                Close();
                var handler = new MiraLor.Utils.DefaultAppExtensionAssociationService();
                handler.SetDefaultApp(DefaultFileExtension);
            }
        }
        catch(Exception)
        {
        }
    }

    private void ButtonNoClick(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
