/*
 * Three IDialog implementations that show message boxes through MiraLor's GaldeTix types and
 * return the framework's MessageBoxResult. Each class routes its Show overloads into a private
 * ShowCore, and the two-argument form means an OK button with an information icon.
 * GaldeTixAdvancedDialog remembers the last box it created so that Close can dismiss it, and it
 * turns OKCancel into an OK button plus a checkbox. GaldeTixDontAskAgainDialog ignores the button
 * argument and maps MiraLor's result back case by case.
 */
using System.Windows;
using System.Windows.Threading;
using GalreRex.Framework.Wpf.Prism;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using MessageBoxButton = GalreRex.Framework.Wpf.Prism.MessageBoxButton;
using MessageBoxImage = GalreRex.Framework.Wpf.Prism.MessageBoxImage;
using MessageBoxResult = GalreRex.Framework.Wpf.Prism.MessageBoxResult;

namespace GalreRex.Mail.Wpf
{
    public class GaldeTixAdvancedDialog : ICloseableDialog, IDialog
    {
        /// <summary>
        /// Replaced by every ShowCore call, so Close only reaches the most recently created box.
        /// </summary>
        private MiraLor.GaldeTix messageBox;

        public MessageBoxResult Show(string text, string caption)
        {
            return this.ShowCore(null, text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return this.ShowCore(null, text, caption, button, image);
        }

        public MessageBoxResult Show(Window parent, string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return this.ShowCore(parent, text, caption, button, image);
        }

        private MessageBoxResult ShowCore(Window parent, string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            // The direct cast relies on the two button enums sharing the same underlying values.
            MiraLor.GaldeTixButton buttonResult = (MiraLor.GaldeTixButton)button;
            // OKCancel is shown as a single OK button, and the checkbox below takes the place of
            // the cancel choice.
            if (button == MessageBoxButton.OKCancel)
            {
                buttonResult = MiraLor.GaldeTixButton.OK;
            }

            var isCheckboxVisible = button == MessageBoxButton.OKCancel;
            this.messageBox = new MiraLor.GaldeTixAdvanced(text, caption, buttonResult, image, isCheckboxVisible);

            if (parent != null)
            {
                this.messageBox.Owner = parent;
            }

            // MiraLor's result is returned as-is, with no mapping.
            return MiraLor.GaldeTixAdvanced.PrepareAndShowAdvanced(this.messageBox);
        }
        
        /// <summary>
        /// Does nothing before the first Show. Otherwise it posts the close to the dispatcher and
        /// returns at once, so it can be called off the UI thread.
        /// </summary>
        public void Close()
        {
            if (this.messageBox != null)
            {
                Application.Current.Dispatcher.InvokeAsync(() => this.messageBox.Close());
            }
        }
        
    }

    public class GaldeTixDontAskAgainDialog : IDialog
    {
        public MessageBoxResult Show(string text, string caption)
        {
            return this.ShowCore(text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return this.ShowCore(text, caption, button, image);
        }

        public MessageBoxResult Show(Window parent, string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return this.ShowCore(parent, text, caption, button, image);
        }
        
        private MessageBoxResult ShowCore(Window parent, string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            // The button argument is dropped, and the MiraLor dialog chooses its own buttons.
            var result = MiraLor.GaldeTixDontAskAgain.Show(parent, text, caption, image);
            return ConvertResult(result);
        }

        private MessageBoxResult ConvertResult(MiraLor.GaldeTixDontAskAgainResult result)
        {
            switch (result)
            {
                case MiraLor.GaldeTixDontAskAgainResult.No:
                    return MessageBoxResult.No;
                case MiraLor.GaldeTixDontAskAgainResult.OK:
                    return MessageBoxResult.OK;
                case MiraLor.GaldeTixDontAskAgainResult.Yes:
                    return MessageBoxResult.Yes;
                case MiraLor.GaldeTixDontAskAgainResult.Cancel:
                    return MessageBoxResult.Cancel;
                // Any result value not listed above becomes None.
                default:
                    return MessageBoxResult.None;
            }
        }

        /// <summary>
        /// Without a parent, the call goes through the parent overload with null.
        /// </summary>
        private MessageBoxResult ShowCore(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return this.ShowCore(null, text, caption, button, image);
        }

    }

    public class GaldeTixDialog : IDialog
    {

        public MessageBoxResult Show(string text, string caption)
        {
            return this.ShowCore(text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return this.ShowCore(text, caption, button, image);
        }

        public MessageBoxResult Show(Window parent, string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return this.ShowCore(parent, text, caption, button, image);
        }

        /// <summary>
        /// Unlike the other two classes, the button is passed through unchanged and MiraLor's
        /// result is returned directly.
        /// </summary>
        private MessageBoxResult ShowCore(Window parent, string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return MiraLor.GaldeTix.Show(parent, text, caption, button, image);
        }

        private MessageBoxResult ShowCore(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return MiraLor.GaldeTix.Show(text, caption, button, image);
             
        }

    }
}
