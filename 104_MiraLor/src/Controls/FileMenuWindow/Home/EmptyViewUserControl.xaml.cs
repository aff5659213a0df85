/*
 * Defines a placeholder view with an image, title and info text, exposed as dependency properties
 * so XAML can bind, style or animate them. The static constructor gives every instance of this
 * type a default automation id.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace MiraLor.Controls.FileMenuWindow.Home
{
    /// <summary>
    /// Interaction logic for EmptyViewUserControl.xaml
    /// </summary>
    public partial class EmptyViewUserControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so Image reads back null until something sets it.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(string), typeof(EmptyViewUserControl));

        /// <summary>
        /// When no local, style or bound value exists, Title and Info read back the placeholder
        /// text given in their metadata.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string),
            typeof(EmptyViewUserControl), new PropertyMetadata("Place your title here!"));

        public static readonly DependencyProperty InfoProperty = DependencyProperty.Register("Info", typeof(string),
            typeof(EmptyViewUserControl), new PropertyMetadata("Place your info here!"));

        /// <summary>
        /// Registered without metadata, so the default is the enum's zero value,
        /// Visibility.Visible.
        /// </summary>
        public static readonly DependencyProperty InfoVisibilityProperty = DependencyProperty.Register("InfoVisibility", typeof(Visibility),
           typeof(EmptyViewUserControl));

        static EmptyViewUserControl()
        {
            // Overriding the inherited automation id's metadata changes the default for this type
            // only; an instance that sets its own id still overrides it.
            AutomationProperties.AutomationIdProperty.OverrideMetadata(typeof(EmptyViewUserControl),
                new FrameworkPropertyMetadata("EmptyViewGroup"));
        }


        public EmptyViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// XAML bindings call GetValue and SetValue directly, so logic added to these wrappers
        /// would be skipped.
        /// </summary>
        public string Info
        {
            get { return (string)GetValue(InfoProperty); }
            set { SetValue(InfoProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public Visibility InfoVisibility
        {
            get { return (Visibility)GetValue(InfoVisibilityProperty); }
            set { SetValue(InfoVisibilityProperty, value); }
        }
    }
}
