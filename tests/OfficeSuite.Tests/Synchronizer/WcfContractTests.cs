using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Synchronizer.WCF.Contracts;
using Synchronizer.WCF.Contracts.DataContracts;
using Xunit;

namespace OfficeSuite.Tests.Synchronizer
{
    public class WcfContractTests
    {
        private static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void SyncedFileIsReadBackAsSent()
        {
            var file = new SyncedFile
            {
                Account = "ann",
                Key = "k1",
                Path = "C:\\Sync\\a.docx",
                CloudPath = new List<string> { "Docs", "a.docx" },
                HeadRevision = "r7",
                Modified = new DateTime(2024, 2, 3, 4, 5, 6, DateTimeKind.Utc)
            };

            SyncedFile read = RoundTrip(file);

            Assert.Equal(file.CloudPath, read.CloudPath);
            Assert.Equal(file.Modified, read.Modified);
            Assert.Equal("r7", read.HeadRevision);
        }

        [Fact]
        public void ShellNotificationIsReadBackAsSent()
        {
            var notification = new MiraLor.WCF.DataContracts.FileInfoNotification
            {
                Account = "ann", FileKey = "k1", Name = "b.txt", OldName = "a.txt", IsRenamed = true, OperationsCount = 5000000000L
            };

            var read = RoundTrip(notification);

            Assert.True(read.IsRenamed);
            Assert.Equal("a.txt", read.OldName);
            Assert.Equal(5000000000L, read.OperationsCount);
            Assert.Null(RoundTrip(new Profile()).SyncRoot);
        }

        [Fact]
        public void ShellExtensionCallsTheDesktopAppsPipe()
        {
            var desktop = new WpfServiceConfiguration();

            var client = new TelreZo.ShellExtensions.ContextMenu.TelreZoServiceClient(new MiraLor.WCF.WpfServiceConfiguration());

            Assert.Equal(new Uri(desktop.FullAddress), client.Endpoint.Address.Uri);

            Assert.NotEqual(desktop.FullAddress, new UwpServiceConfiguration().FullAddress);

            // Each call of the extension's contract is an operation of the contract that the app serves on that pipe.
            var served = System.ServiceModel.Description.ContractDescription.GetContract(typeof(ITelreZoService)).Operations.Select(o => o.Messages[0].Action);
            var called = System.ServiceModel.Description.ContractDescription.GetContract(typeof(MiraLor.WCF.ITelreZoService)).Operations.Select(o => o.Messages[0].Action);
            Assert.Empty(called.Except(served));
        }

        [Fact]
        public void RecentFileRequestAndTheFileNotificationAreTheOnlyOneWayOperations()
        {
            var contract = System.ServiceModel.Description.ContractDescription.GetContract(typeof(ITelreZoService));

            Assert.Equal(new[] { "RecentFileRequest", "Send" }, contract.Operations.Where(o => o.IsOneWay).Select(o => o.Name));
        }
    }
}
