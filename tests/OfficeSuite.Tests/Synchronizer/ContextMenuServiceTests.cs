using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Synchronizer.Storage.Contracts;
using Synchronizer.WCF.Services;
using Synchronizer.WCF.Services.DataContracts;
using Synchronizer.WCF.Services.Exceptions;
using Xunit;

namespace OfficeSuite.Tests.Synchronizer
{
    /// <summary>
    /// The app's context-menu service, which the Explorer extension asks over its pipe (Mono's WCF has no session
    /// channels over named pipes, so the tests call the service as the host dispatches to it).
    /// </summary>
    public class ContextMenuServiceTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "officesuite-root-" + Guid.NewGuid().ToString("N"));
        private readonly string outside = Path.Combine(Path.GetTempPath(), "officesuite-out-" + Guid.NewGuid().ToString("N") + ".txt");

        private sealed class Account : IAccountInfoRepository
        {
            public AccountInfo Info;
            public AccountInfo Read() => Info;
            public bool Write(AccountInfo info) => (Info = info) != null;
        }

        private sealed class NoSharing : IFileShareService
        {
            public Exception Error = new InvalidOperationException();
            public void ShareFile(string fullPath, CancellationToken ct) => throw Error;
        }

        public ContextMenuServiceTests()
        {
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "synced.txt"), "a");
            File.WriteAllText(outside, "b");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
            File.Delete(outside);
        }

        [Fact]
        public void SynchronisedFileGetsTheShareLinkAndAnOutsideOneTheMove()
        {
            var account = new Account { Info = new AccountInfo { Account = "ann", Path = root } };
            var service = new ContextMenuService(account, new NoSharing());

            var synced = service.GetMenuItems(new[] { Path.Combine(root, "synced.txt") }).Single();
            var unsynced = service.GetMenuItems(new[] { outside }).Single();

            Assert.Equal(1, synced.Id);
            Assert.Equal("OSS_CopyShareableLinkShellContextMenu", synced.Text);
            Assert.Equal(0, unsynced.Id);
            Assert.Equal("OSS_MoveToTelreZoShellContextMenu", unsynced.Text);
            Assert.NotEmpty(unsynced.Icon);
        }

        [Fact]
        public void WithoutARootFolderTheMenuIsNotShownAndAskingForItFaults()
        {
            var service = new ContextMenuService(new Account { Info = new AccountInfo { Account = "ann" } }, new NoSharing());

            Assert.False(service.CanShowContextMenu(new[] { outside }));
            var fault = Assert.Throws<FaultException<ErrorInfo>>(() => service.GetMenuItems(new[] { outside }));
            Assert.Equal("OSS_ErrorTelreZoIsNotStarted", fault.Detail.Message);
        }

        [Fact]
        public void CopyingTheLinkOfAFileTheDriveDoesNotKnowFaultsWithItsOwnMessage()
        {
            var sharing = new NoSharing { Error = new FileNotSyncedException() };
            var service = new ContextMenuService(new Account { Info = new AccountInfo { Account = "ann", Path = root } }, sharing);
            var synced = new[] { Path.Combine(root, "synced.txt") };

            var notSynced = Assert.Throws<FaultException<ErrorInfo>>(() => service.ClickMenuItem(synced, 1));
            sharing.Error = new InvalidOperationException();
            var failed = Assert.Throws<FaultException<ErrorInfo>>(() => service.ClickMenuItem(synced, 1));

            Assert.Equal("OSS_FileNotSyncedError", notSynced.Detail.Message);
            Assert.Equal("OSS_ShareFileFailed", failed.Detail.Message);
            Assert.Equal("ErrorTitle", failed.Detail.Title);
        }
    }
}
