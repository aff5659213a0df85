namespace OfficeSuite.Organizer.App.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Represents the user control that renders a settings group.
    /// </summary>
    public partial class SettingsGroupView : UserControl
    {
        /// <summary>
        /// The <see cref="DependencyProperty"/> for the <see cref="Title"/> property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                nameof(Title),
                typeof(string),
                typeof(SettingsGroupView),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsGroupView"/> class.
        /// </summary>
        public SettingsGroupView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the group title.
        /// </summary>
        public string Title
        {
            // Goes through the dependency property so bindings, styles and XAML values all apply;
            // keep this wrapper free of extra logic, because WPF sets the value directly without
            // calling the setter.
            get => (string)this.GetValue(TitleProperty);
            set => this.SetValue(TitleProperty, value);
        }
    }
}
