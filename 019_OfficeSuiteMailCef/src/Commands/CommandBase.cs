/*
 * Base class for editor commands that follow the editor's formatting state. Assigning
 * AssociatedHtmlEditor subscribes to that editor's CommandStateChanged and unsubscribes from the
 * previous editor. Each notification is queued onto the application dispatcher, where it replaces
 * CommandsState and then calls OnUpdateCommandsState. Subclasses override that method to refresh
 * cached values or raise CanExecuteChanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace OfficeSuite.Mail.Cef.Commands
{
    public abstract class CommandBase : ICommand
    {
        private HtmlEditor associatedHtmlEditor = null;

        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);

        /// <summary>
        /// Starts as an empty state object, so subclasses can read it before the first notification
        /// arrives.
        /// </summary>
        protected CommandsStateEventArgs CommandsState { get; set; } = new CommandsStateEventArgs();

        public CommandBase(HtmlEditor htmlEditor)
        {
            AssociatedHtmlEditor = htmlEditor;
        }

        public HtmlEditor AssociatedHtmlEditor
        {
            get
            {
                return associatedHtmlEditor;
            }
            set
            {
                // Assigning the same editor again does nothing, which stops the handler from being
                // subscribed twice.
                if (associatedHtmlEditor != value)
                {
                    if (associatedHtmlEditor != null)
                    {
                        DetachEventHandlers(associatedHtmlEditor);
                    }

                    associatedHtmlEditor = value;

                    if (associatedHtmlEditor != null)
                    {
                        AttachEventHandlers(associatedHtmlEditor);
                    }
                }
            }
        }

        public event EventHandler CanExecuteChanged;
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private void AttachEventHandlers(HtmlEditor htmlEditor)
        {
            htmlEditor.CommandStateChanged += MailEditor_CommandStateChanged;
        }

        private void DetachEventHandlers(HtmlEditor htmlEditor)
        {
            htmlEditor.CommandStateChanged -= MailEditor_CommandStateChanged;
        }

        private void MailEditor_CommandStateChanged(object sender, CommandsStateEventArgs e)
        {
            // InvokeAsync queues the update instead of running it inline. State is therefore
            // stored, and subclass handlers run, on the dispatcher thread in queue order.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                CommandsState = e;
                OnUpdateCommandsState();
            });
        }

        protected virtual void OnUpdateCommandsState()
        {

        }
    }
}
