using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views
{
    /// <summary>
    /// Interaction logic for SettingsGroupView.xaml
    /// </summary>
    public partial class SettingsGroupView : UserControl
    {
        public SettingsGroupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Identifies the <see cref="Title" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
                DependencyProperty.Register("Title", typeof(string), typeof(SettingsGroupView), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets a string representing the title.
        /// </summary>
        public string Title
        {
            get
            {
                // Defaults to an empty string through the property metadata.
                return (string)GetValue(TitleProperty);
            }
            set
            {
                // XAML and bindings call SetValue directly and skip this wrapper, so no extra
                // logic belongs here.
                SetValue(TitleProperty, value);
            }
        }
    }
}
