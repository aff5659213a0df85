/*
 * Callout view model with a title and text. Its confirm command raises ConfirmClicked first and
 * then runs the base CloseCommand, so handlers run before the close is requested.
 */
using System;
using QuareFen.Wpf.Controls.Popups;
using Prism.Commands;

namespace QuareFen.Wpf.Controls.Callouts
{
    public class SimpleCalloutViewModel : CalloutViewModel
    {
        public event EventHandler<EventArgs>? ConfirmClicked;

        public SimpleCalloutViewModel(string id) : base(id)
        {
            ConfirmCommand = new DelegateCommand(Confirm);
        }

        public DelegateCommand ConfirmCommand { get; set; }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }

        private void Confirm()
        {
            ConfirmClicked?.Invoke(this, EventArgs.Empty);

            // Runs after the event, so a handler that throws stops the close.
            CloseCommand.Execute();
        }

        private string? title;
        private string? text;
    }
}
