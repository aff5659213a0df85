namespace GalreRex.Organizer.Wpf.Core
{
    using System.Windows;
    using System.Windows.Interactivity;
    using System.Windows.Media;

    using GalreRex.Framework.Wpf.Prism;
    using GalreRex.Framework.Wpf.Prism.Dialogs;
    using GalreRex.Framework.Wpf.Prism.Enums;

    using Prism.Interactivity.InteractionRequest;

    using MessageBoxButton = GalreRex.Framework.Wpf.Prism.MessageBoxButton;

    /// <summary>
    /// Action that shows MessageBoxWithCheck window.
    /// </summary>
    /// <seealso cref="TriggerAction{T}" />
    public class ShowMessageBoxWithCheckAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShowMessageBoxWithCheckAction"/> class.
        /// </summary>
        public ShowMessageBoxWithCheckAction()
        {
            // OK is the default so a trigger declared in XAML without buttons still shows one that
            // closes the box.
            this.MessageBoxButton = MessageBoxButton.OK;
        }

        /// <summary>
        /// Gets or sets the left button text.
        /// </summary>
        /// <value>
        /// The left button text.
        /// </value>
        public string LeftButtonText { get; set; }

        /// <summary>
        /// Gets or sets the right button text.
        /// </summary>
        /// <value>
        /// The right button text.
        /// </value>
        public string RightButtonText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether right button is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if right button is visible; otherwise, <c>false</c>.
        /// </value>
        public bool RightButtonVisible { get; set; }

        /// <summary>
        /// Gets or sets the message box buttons.
        /// </summary>
        /// <value>
        /// The message box buttons.
        /// </value>
        public MessageBoxButton MessageBoxButton { get; set; }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public ImageSource Icon { get; set; }

        /// <summary>
        /// The invoke action.
        /// </summary>
        /// <param name="parameter">The parameter that was passed.</param>
        protected override void Invoke(object parameter)
        {
            // Both casts assume an interaction request; a null parameter or args throws here
            // before the type check on the context.
            var args = parameter as InteractionRequestedEventArgs;
            var dialogConfirmation = args.Context as DialogWithCheckConfirmation;

            // Requests whose context is not a DialogWithCheckConfirmation are ignored and their
            // callback is never called.
            if (dialogConfirmation != null)
            {
                var result = this.ShowDialog(dialogConfirmation.Content as string, dialogConfirmation.CheckboxText, dialogConfirmation.Title);
                // The result must be stored before the callback runs, since the requester reads it
                // there.
                dialogConfirmation.ConfirmResult = result;
                args.Callback();
            }
        }

        /// <summary>
        /// Determines whether to show checkbox.
        /// </summary>
        /// <returns>
        /// <c>true</c> if show check box; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool IsCheckBoxVisible()
        {
            // Derived actions override this to hide the checkbox; the base always shows it.
            return true;
        }

        /// <summary>
        /// Determines whether right button is default.
        /// </summary>
        /// <returns>
        /// <c>true</c> if right button is default; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool IsRightButtonDefault()
        {
            // Derived actions override this to make the right button the default; the base never
            // does.
            return false;
        }

        private MessageBoxWithCheckResult ShowDialog(string message, string checkboxText, string caption)
        {
            MessageBoxWithCheckResult result;
            // Null when the associated element is not in a window yet, which selects the ownerless
            // overload below.
            var parentWindow = Window.GetWindow(this.AssociatedObject);
            var messageBoxWithCheckDialog = new MessageBoxWithCheckDialog();

            // With an owner the dialog stays above and centred on the calling window; otherwise it
            // opens on its own.
            if (parentWindow != null)
            {
                result = messageBoxWithCheckDialog.Show(
                    parentWindow,
                    message,
                    checkboxText,
                    caption,
                    this.MessageBoxButton,
                    this.Icon,
                    this.LeftButtonText,
                    this.RightButtonText,
                    this.RightButtonVisible,
                    this.IsCheckBoxVisible(),
                    this.IsRightButtonDefault());
            }
            else
            {
                result = messageBoxWithCheckDialog.Show(
                    message,
                    checkboxText,
                    caption,
                    this.MessageBoxButton,
                    this.Icon,
                    this.LeftButtonText,
                    this.RightButtonText,
                    this.RightButtonVisible,
                    this.IsCheckBoxVisible(),
                    this.IsRightButtonDefault());
            }

            return result;
        }
    }
}
