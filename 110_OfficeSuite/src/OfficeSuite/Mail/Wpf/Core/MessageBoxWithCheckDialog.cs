/*
 * Shows a message box that has a checkbox, either without an owner or owned by a given window.
 * Both public Show overloads funnel into ShowCore, which passes the text, captions, icon, button
 * labels and visibility flags to MessageBoxWithCheckOldWindow.Show and returns its
 * MessageBoxWithCheckResult unchanged. The choice of overload only decides the owner: the
 * ownerless one passes null.
 */
using System.Windows;
using System.Windows.Media;
using OfficeSuite.Framework.Wpf.Prism;
using OfficeSuite.Framework.Wpf.Prism.Dialogs;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Wpf.Windows;
using MessageBoxButton = OfficeSuite.Framework.Wpf.Prism.MessageBoxButton;

namespace OfficeSuite.Mail.Wpf.Core
{
    public class MessageBoxWithCheckDialog : ICheckboxDialog
    {
        /// <summary>
        /// Shared path for both overloads. Every argument except button is forwarded in the same
        /// order, and checkBoxVisible and isOkDefault map directly onto the window's last two
        /// parameters.
        /// </summary>
        private MessageBoxWithCheckResult ShowCore(Window owner,
                                                   string text,
                                                   string checkboxText,
                                                   string caption,
                                                   MessageBoxButton button,
                                                   ImageSource icon,
                                                   string leftButtonText,
                                                   string rightButtonText,
                                                   bool rightButtonVisible,
                                                   bool checkBoxVisible,
                                                   bool isOkDefault)
        {
            return MessageBoxWithCheckOldWindow.Show(owner, text, checkboxText, caption, icon, leftButtonText, rightButtonText, rightButtonVisible, checkBoxVisible, isOkDefault);
        }

        /// <summary>
        /// Ownerless variant, used when the caller has no window, for example when
        /// ShowMessageBoxWithCheckAction cannot find one for its element. It passes a null owner.
        /// </summary>
        public MessageBoxWithCheckResult Show(string text,
                                              string checkboxText,
                                              string caption,
                                              MessageBoxButton button,
                                              ImageSource image,
                                              string leftButtonText,
                                              string rightButtonText,
                                              bool rightButtonVisible,
                                              bool isCheckBoxVisible,
                                              bool isOkDefault)
        {
            return ShowCore(null, text, checkboxText, caption, button, image, leftButtonText, rightButtonText, rightButtonVisible, isCheckBoxVisible, isOkDefault);
        }

        /// <summary>
        /// Owned variant: parent becomes the owner window of the message box.
        /// </summary>
        public MessageBoxWithCheckResult Show(Window parent,
                                              string text,
                                              string checkboxText,
                                              string caption,
                                              MessageBoxButton button,
                                              ImageSource image,
                                              string leftButtonText,
                                              string rightButtonText,
                                              bool rightButtonVisible,
                                              bool isCheckBoxVisible,
                                              bool isOkDefault)
        {
            return ShowCore(parent, text, checkboxText, caption, button, image, leftButtonText, rightButtonText, rightButtonVisible, isCheckBoxVisible, isOkDefault);
        }

    }
}
