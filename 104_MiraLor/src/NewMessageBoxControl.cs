using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for NewMessageBoxControl.xaml
    /// </summary>
    public partial class NewMessageBoxControl : UserControl
    {
        #region Public Properties
        /// <summary>
        /// Text Dependency Property.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(NewMessageBoxControl),
                                        new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the Text of the Message Box.
        /// </summary>
        public string Text
        {
            // Defaults to string.Empty rather than null, though null can still be assigned.
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Header Dependency Property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(NewMessageBoxControl),
                                        new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the Header of the Message Box.
        /// </summary>
        public string Header
        {
            // Like Text, this defaults to an empty string, not null.
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Icon Dependency Property.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(DrawingImage), typeof(NewMessageBoxControl),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the Icon of the Message Box.
        /// </summary>
        public DrawingImage Icon
        {
            // Null by default. The property type is DrawingImage, so other image sources such as a
            // BitmapImage cannot be assigned here.
            get { return (DrawingImage)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="NewMessageBoxControl"/> class.
        /// </summary>
        public NewMessageBoxControl()
        {
            // Loads the XAML part of the control. Text, Header and Icon keep their defaults until
            // set.
            InitializeComponent();
        }
        #endregion
    }
}
