using System.Windows;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for GoogleLoginView.xaml
    /// </summary>
    public partial class GoogleLoginView : ResourceDictionary
    {
        /// <summary>
        /// The dictionary's entries are declared in its XAML; the constructor adds nothing.
        /// </summary>
        public GoogleLoginView()
        {
        }
    }
}
