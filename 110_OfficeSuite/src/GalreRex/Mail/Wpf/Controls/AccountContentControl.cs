/*
 * Declares a content control that exposes a progress-image visibility and a message text as
 * dependency properties for its template to bind to; it holds no logic beyond the property
 * wrappers.
 */
using System.Windows;
using System.Windows.Controls;

namespace GalreRex.Mail.Wpf.Controls
{
    [TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
    public class AccountContentControl : ContentControl
    {
        /// <summary>
        /// Defaults to Visible, so the progress image shows unless a caller sets it otherwise.
        /// </summary>
        public static readonly DependencyProperty ProgressImageVisibilityProperty = DependencyProperty.Register(
            "ProgressImageVisibility",
            typeof(Visibility),
            typeof(AccountContentControl),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Registered without metadata, so Message is null until set.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(AccountContentControl));

        public Visibility ProgressImageVisibility
        {
            get { return (Visibility) GetValue(ProgressImageVisibilityProperty); }
            set { SetValue(ProgressImageVisibilityProperty, value); }
        }

        public string Message
        {
            get { return (string) GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
    }
}
