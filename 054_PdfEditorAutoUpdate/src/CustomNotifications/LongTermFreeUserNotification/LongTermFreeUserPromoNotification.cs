/*
 * Builds a promo notification control whose texts, image and background come from
 * LongTermFreeUserPromoDesignParameters for one promo state, and whose upgrade and close actions
 * are commands supplied by the caller. The extra values are dependency properties so the style
 * found by key can bind to them.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using AutoUpdate.CustomNotifications;
using PDFEditor.Apps.Common.Utils;

namespace PdfEditorAutoUpdate.CustomNotifications.LongTermFreeUserNotification
{
    internal class LongTermFreeUserPromoNotification : CustomNotification
    {
        /// <summary>
        /// Registered as dependency properties so bindings in the notification style see the values
        /// the constructor sets.
        /// </summary>
        public static readonly DependencyProperty UpgradeCommandProperty =
            DependencyProperty.Register(nameof(UpgradeCommand), typeof(ICommand), typeof(LongTermFreeUserPromoNotification));
        public static readonly DependencyProperty SubTitleProperty =
            DependencyProperty.Register(nameof(SubTitle), typeof(string), typeof(LongTermFreeUserPromoNotification));
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(LongTermFreeUserPromoNotification));

        public LongTermFreeUserPromoNotification(
            LongTermFreeUserPromoState promoState,
            ICommand upgradeCommand,
            ICommand closeCommand)
        {
            // Every display value is copied from this one object, so showing another promo state
            // means building a new notification.
            var designParameters = new LongTermFreeUserPromoDesignParameters(promoState, false);
            Title = designParameters.Title;
            SubTitle = designParameters.SubTitle;
            ImageSource = designParameters.ImageSource;
            Background = designParameters.Background;
            UpgradeCommand = upgradeCommand;
            CloseCommand = closeCommand;
            // FindResource throws if no resource has this key, so the style must be in the
            // application's resources before any notification is built.
            Style = (Style)Application.Current.FindResource("LongTermFreeUserPromoNotificationStyle");
        }

        public ICommand UpgradeCommand
        {
            get => (ICommand)GetValue(UpgradeCommandProperty);
            // Private setter: here only the constructor assigns these values.
            private set => SetValue(UpgradeCommandProperty, value);
        }

        public string SubTitle
        {
            get => (string)GetValue(SubTitleProperty);
            private set => SetValue(SubTitleProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            private set => SetValue(ImageSourceProperty, value);
        }
    }
}
