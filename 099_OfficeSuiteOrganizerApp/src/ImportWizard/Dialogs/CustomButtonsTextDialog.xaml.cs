/*
 * Code-behind for a message-box dialog that exposes its Yes and No button captions as dependency
 * properties. These can be bound in XAML or set in code before the dialog is shown.
 */
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;
using System.Windows;

namespace OfficeSuite.Organizer.App.ImportWizard.Dialogs;

/// <summary>
/// Interaction logic for CustomButtonsTextDialog.xaml
/// </summary>
public partial class CustomButtonsTextDialog : MessageBoxDialog2Base
{
    #region Constructors

    public CustomButtonsTextDialog()
    {
        InitializeComponent();
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// The wrappers only forward to GetValue and SetValue. Bindings set the dependency property
    /// directly and bypass these accessors.
    /// </summary>
    public string YesButtonText
    {
        get { return (string)GetValue(YesButtonTextProperty); }
        set { SetValue(YesButtonTextProperty, value); }
    }
    public string NoButtonText
    {
        get { return (string)GetValue(NoButtonTextProperty); }
        set { SetValue(NoButtonTextProperty, value); }
    }

    #endregion

    #region Dependency Properties

    /// <summary>
    /// The default caption is read from SharedStrings once, when the type is first initialised.
    /// Every instance that does not set the property shares that default.
    /// </summary>
    public static readonly DependencyProperty YesButtonTextProperty =
        DependencyProperty.Register("YesButtonText", typeof(string), typeof(CustomButtonsTextDialog),
                                    new PropertyMetadata(SharedStrings.GeneralDialog_Yes));

    public static readonly DependencyProperty NoButtonTextProperty =
        DependencyProperty.Register("NoButtonText", typeof(string), typeof(CustomButtonsTextDialog),
                                    new PropertyMetadata(SharedStrings.GeneralDialog_No));

    #endregion
}
