using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Tests.Calendar;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.Mail
{
    /// <summary>
    /// The mail list's save of the selected messages as .eml files into a folder.
    /// </summary>
    public class MailListSaveTests
    {
        private sealed class Message : IHasUid, IHasFolderId, IHasSubject
        {
            public ulong Id => 1;
            public ulong FolderId => 7;
            public string Subject => "Plans";
        }

        // The cached copy of the message fails on its first reads, as an unreadable cache file does.
        private sealed class FailingStream : MemoryStream
        {
            public override int Read(byte[] buffer, int offset, int count) => throw new IOException("The cached message cannot be read.");
        }

        [Fact]
        public async Task AWriteThatFailsAfterItsFileWasMadeEndsTheSaveInsteadOfTryingNewNames()
        {
            int reads = 0;
            var messages = new CalendarDatasetEventListenerTests.Events<IMailMessageDataService>(call =>
                ++reads <= 3 ? new FailingStream() : new MemoryStream(new byte[] { 65 }));
            var mailAccount = new CalendarDatasetEventListenerTests.Events<IMailAccount>(call => messages.Object);
            var application = new CalendarDatasetEventListenerTests.Events<IMailApplication>(call => mailAccount.Object);
            var timeChanged = new CalendarDatasetEventListenerTests.Events<ITimeChangedService>(call => null);
            var viewModel = new MainLayoutMailListViewModel2(application.Object, null, new TestLogger(), timeChanged.Object, null, null, null, null, null, null);
            string folder = Path.Combine(Path.GetTempPath(), "mail-save-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var save = (Task<List<string>>)typeof(MainLayoutMailListViewModel2).GetMethod("SaveAccountMessageAsync", BindingFlags.NonPublic | BindingFlags.Instance)
                    .MakeGenericMethod(typeof(Message))
                    .Invoke(viewModel, new object[] { new Account(1, "work"), new[] { new Message() }, folder, true, CancellationToken.None });

                await Assert.ThrowsAsync<IOException>(() => save);
                Assert.Equal(1, reads);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ASelectionChangeRequeriesDownloadAndSaveAndPermanentDelete()
        {
            var dispatcher = new CalendarDatasetEventListenerTests.Events<IDispatcher>(call =>
            {
                ((Action)call.Args[0])();
                return Task.CompletedTask;
            });
            var timeChanged = new CalendarDatasetEventListenerTests.Events<ITimeChangedService>(call => null);
            var viewModel = new MainLayoutMailListViewModel2(null, dispatcher.Object, new TestLogger(), timeChanged.Object, null, null, null, null, null, null);
            int raised = 0;
            viewModel.DownloadAndSaveCommand.CanExecuteChanged += (s, e) => raised++;
            viewModel.MailMessagePermanentDeleteCommand.CanExecuteChanged += (s, e) => raised++;

            viewModel.Selection.NotifyForSelectionChanged();

            Assert.Equal(2, raised);
        }
    }
}
