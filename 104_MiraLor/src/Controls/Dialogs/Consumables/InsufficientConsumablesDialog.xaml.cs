/*
 * Insufficient-balance dialog window that exposes an image, a message and a description as
 * dependency properties so its XAML can bind to them.
 */
using System.Windows;
using System.Windows.Media;
using QuareFen.Wpf.Dialogs;

namespace MiraLor.Controls.Dialogs.Consumables
{
    public partial class InsufficientConsumablesDialog : DialogWindow
    {
        /// <summary>
        /// Registered without metadata, so each property defaults to null and has no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty MessageImageProperty =
            DependencyProperty.Register(nameof(MessageImage), typeof(ImageSource), typeof(InsufficientConsumablesDialog));
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(nameof(Message), typeof(string), typeof(InsufficientConsumablesDialog));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register(nameof(Description), typeof(string), typeof(InsufficientConsumablesDialog));

        public InsufficientConsumablesDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF bindings and XAML set the dependency property directly and bypass these wrappers, so
        /// logic added to a setter would not run in those cases.
        /// </summary>
        public ImageSource MessageImage
        {
            get => (ImageSource)GetValue(MessageImageProperty);
            set => SetValue(MessageImageProperty, value);
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }
    }
}
