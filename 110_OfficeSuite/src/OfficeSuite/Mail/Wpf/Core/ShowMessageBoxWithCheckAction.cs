/*
 * Trigger action that answers an interaction request with a checkbox message box. When the
 * request's context is a DialogWithCheckConfirmation, it shows the dialog, owned by the window
 * holding the associated element when one exists, stores the result in ConfirmResult and then
 * invokes the request's callback. Subclasses can change checkbox visibility and the default button
 * through two virtual hooks.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using OfficeSuite.Framework.Wpf.Prism;
using OfficeSuite.Framework.Wpf.Prism.Dialogs;
using OfficeSuite.Mail.Common.Enums;
using Prism.Interactivity.InteractionRequest;
using MessageBoxButton = OfficeSuite.Framework.Wpf.Prism.MessageBoxButton;

namespace OfficeSuite.Mail.Wpf.Core
{
    public class ShowMessageBoxWithCheckAction : TriggerAction<FrameworkElement>
    {
        public string LeftButtonText { get; set; }

        public string RightButtonText { get; set; }

        public bool RightButtonVisible { get; set; }

        public MessageBoxButton MessageBoxButton { get; set; }

        public ImageSource Icon { get; set; }

        public ShowMessageBoxWithCheckAction()
        {
            // Defaults to OK unless the markup sets another value.
            MessageBoxButton = MessageBoxButton.OK;
        }

        protected override void Invoke(object parameter)
        {
            var args = parameter as InteractionRequestedEventArgs;
            // Any other context is ignored, and the callback is then not invoked.
            if (args.Context is DialogWithCheckConfirmation confirmation)
            {
                // Content is passed only when it is a string. Other content becomes null.
                var result = ShowDialog(confirmation.Content as string, confirmation.CheckboxText, confirmation.Title);
                confirmation.ConfirmResult = result;
                args.Callback.Invoke();
            }
        }

        /// <summary>
        /// Subclasses override this to hide the checkbox. It is shown by default.
        /// </summary>
        protected virtual bool IsCheckBoxVisible() => true;

        /// <summary>
        /// Passed as the isOkDefault argument of the dialog's Show. It is false by default.
        /// </summary>
        protected virtual bool IsRightButtonDefault() => false;

        private MessageBoxWithCheckResult ShowDialog(string message, string checkboxText, string caption)
        {
            // GetWindow returns null when the element is not inside a window, which selects the
            // ownerless Show.
            var parent = Window.GetWindow(AssociatedObject);

            var dialog = new MessageBoxWithCheckDialog();
            return parent == null ? dialog.Show(message, checkboxText, caption, MessageBoxButton,
                                              Icon, LeftButtonText, RightButtonText, RightButtonVisible, IsCheckBoxVisible(), IsRightButtonDefault())
                : dialog.Show(parent, message, checkboxText, caption, MessageBoxButton,
                              Icon, LeftButtonText, RightButtonText, RightButtonVisible, IsCheckBoxVisible(), IsRightButtonDefault());
        }
    }
}
