/*
 * Declares two windows built on TileWindow. One exposes a FrameworkElement through a dependency
 * property. The other is a watermark dialog whose setters forward text, an image and a command
 * parameter to its premium control and buttons. After that dialog closes, the caller reads
 * ShouldContinue to learn whether the user chose to continue.
 */
using System.Windows;
using System.Windows.Input;

namespace MiraLor
{
    public class WebContentWindow : TileWindow
    {
        /// <summary>
        /// Registered as a dependency property so XAML can bind or style the hosted content; it has
        /// no default value and no change callback.
        /// </summary>
        public static readonly DependencyProperty WebContentProperty =
            DependencyProperty.Register("WebContent", typeof(FrameworkElement), typeof(WebContentWindow));

        public WebContentWindow()
            : base()
        {
        }

        public FrameworkElement WebContent
        {
            get { return GetValue(WebContentProperty) as FrameworkElement; }
            set { SetValue(WebContentProperty, value); }
        }
    }

    public partial class WatermarkDialog : TileWindow
    {
        public WatermarkDialog()
            : base()
        {
            InitializeComponent();

            // Passing true for handledEventsToo makes OnMouseButtonDown run even when a child
            // element has already handled the press.
            AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseButtonDown), true);
        }

        public string Feature
        {
            get
            {
                return PremiumControl.Feature;
            }
            set
            {
                PremiumControl.Feature = value;
            }
        }

        public string Message
        {
            get
            {
                return PremiumControl.Message;
            }
            set
            {
                PremiumControl.Message = value;
            }
        }

        public string Image
        {
            set
            {
                // Setter only: the value goes to DpiAwareImageTools.LoadImage with a png
                // extension, and the loaded result becomes the premium control's image.
                PremiumControl.ImageSource = DpiAwareImageTools.LoadImage(value, "png");
            }
        }

        public string UpgradeButtonName
        {
            set
            {
                upgradeButton.Content = value;
            }
        }

        public string ContinueButtonName
        {
            set
            {
                continueButton.Content = value;
            }
        }

        public string UpgradeButtonCommandParameter
        {
            set
            {
                upgradeButton.CommandParameter = value;
            }
        }

        /// <summary>
        /// Stays false unless the continue button was clicked, so closing through the upgrade
        /// button or in any other way reads as not continuing.
        /// </summary>
        public bool ShouldContinue { get; private set; }

        private void ContinueButtonClick(object sender, RoutedEventArgs e)
        {
            ShouldContinue = true;
            Close();
        }

        private void UpgradeButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
