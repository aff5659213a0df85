using System.Windows;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for ContinuePremiumFeatureButtonStyle.xaml
    /// </summary>
    public partial class ContinuePremiumFeatureButtonStyle : ResourceDictionary
    {
        /// <summary>
        /// The dictionary's entries are declared in its XAML; the constructor adds nothing.
        /// </summary>
        public ContinuePremiumFeatureButtonStyle()
        {
        }
    }
}
