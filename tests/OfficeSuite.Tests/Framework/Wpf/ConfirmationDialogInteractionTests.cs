using GalreRex.Framework.Wpf.Prism;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using Prism.Interactivity.InteractionRequest;
using System.Windows.Input;
using Xunit;

namespace OfficeSuite.Tests.Framework.Wpf
{
    public class ConfirmationDialogInteractionTests
    {
        // The view's side: answers every request with the given button and calls back.
        private static void AnswerWith(InteractionRequest<DialogConfirmation> request, MessageBoxResult answer)
        {
            request.Raised += (sender, args) =>
            {
                ((DialogConfirmation)args.Context).ConfirmResult = answer;
                args.Callback();
            };
        }

        [Fact]
        public void CallerReadsTheAnswerTheViewGave()
        {
            var interaction = new ConfirmationDialogInteraction();
            AnswerWith(interaction.Request, MessageBoxResult.Yes);
            var confirmation = new DialogConfirmation { Title = "Delete", Content = "Delete the folder?" };

            MessageBoxResult? answer = null;
            interaction.ShowDialog(confirmation, c => answer = c.ConfirmResult);

            Assert.Equal(MessageBoxResult.Yes, answer);
        }

        [Fact]
        public void CommandRaisesTheSameRequest()
        {
            var interaction = new ConfirmationDialogInteraction();
            AnswerWith(interaction.Request, MessageBoxResult.No);
            var confirmation = new DialogConfirmation();
            ICommand command = interaction.ShowDialogCommand;

            Assert.True(command.CanExecute(confirmation));
            command.Execute(confirmation);

            Assert.Equal(MessageBoxResult.No, confirmation.ConfirmResult);
        }

        [Fact]
        public void NoticeReachesTheView()
        {
            var interaction = new NotificationDialogInteraction();
            INotification shown = null;
            interaction.Request.Raised += (sender, args) => shown = args.Context;
            var notification = new Notification { Title = "Sent", Content = "The message was sent." };

            interaction.ShowDialog(notification);

            Assert.Same(notification, shown);
        }
    }
}
