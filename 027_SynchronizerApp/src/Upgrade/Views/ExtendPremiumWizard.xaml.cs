using System.CodeDom.Compiler;
using System.Windows.Controls;

namespace SynchronizerApp.Upgrade.Views;

/// <summary>
/// Interaction logic for ExtendPremiumWizard.xaml
/// </summary>
public partial class ExtendPremiumWizard
{
    /// <summary>
    /// Builds the extend-premium wizard dialog defined in the matching XAML.
    /// </summary>
    public ExtendPremiumWizard()
    {
        InitializeComponent();
    }
}
