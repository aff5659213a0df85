using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs;

/// <summary>
/// Interaction logic for ThirdPartySignInErrorControl.xaml
/// </summary>
public partial class ThirdPartySignInErrorControl : UserControl
{
  /// <summary>
  /// Markup only; there is no behavior beyond loading the XAML.
  /// </summary>
  public ThirdPartySignInErrorControl()
  {
    InitializeComponent();
  }
}
