/*
 * Settings panel whose only code is a ComboBoxStyle dependency property, so markup can swap the
 * style applied to its combo box while a shared application style is the default.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for FileMenuSettingsUILanguage.xaml
    /// </summary>
    public partial class FileMenuSettingsUILanguage : UserControl
    {
        /// <summary>
        /// The default comes from the FileMenuIndentedComboBoxStyle application resource and is
        /// read once, when the class is first initialized, so Application.Current must already
        /// exist at that point.
        /// </summary>
        private static readonly DependencyProperty ComboBoxStyleProperty =
            DependencyProperty.Register("ComboBoxStyle",
                typeof(Style),
                typeof(FileMenuSettingsUILanguage),
                new(Application.Current.Resources["FileMenuIndentedComboBoxStyle"], null));

        public Style ComboBoxStyle
        {
            get => (Style)GetValue(ComboBoxStyleProperty);
            set => SetValue(ComboBoxStyleProperty, value);
        }

        public FileMenuSettingsUILanguage()
        {
            InitializeComponent();
        }
    }
}
