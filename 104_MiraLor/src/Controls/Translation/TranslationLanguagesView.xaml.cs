/*
 * Code-behind for a user control that only loads its XAML-defined content through
 * InitializeComponent and has no logic of its own.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.Translation
{
    /// <summary>
    /// Interaction logic for TranslationLanguagesView.xaml
    /// </summary>
    public partial class TranslationLanguagesView : UserControl
    {
        public TranslationLanguagesView()
        {
            InitializeComponent();
        }
    }
}
