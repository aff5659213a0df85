/*
 * Code-behind for the launcher control; it only loads the control's XAML content.
 */
using System.Windows.Controls;

namespace MiraLor.Referral;

public partial class CelloReferralLauncher : UserControl
{
    public CelloReferralLauncher()
    {
        InitializeComponent();
    }
}
