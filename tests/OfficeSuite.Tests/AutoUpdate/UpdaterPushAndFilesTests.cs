using System.Collections.Generic;
using System.IO;
using System.Linq;
using AutoUpdate;
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.Components.GcmDriver;
using Firebase.Cloud.Messaging.Components.GcmDriver.Crypto;
using Firebase.Cloud.Messaging.Register;
using Microsoft.Toolkit.Uwp.Notifications;
using MiraLor.Firebase;
using QuareFen.Firebase.Listener;
using QuareFen.Firebase.Listener.EventArguments;
using Xunit;

namespace OfficeSuite.Tests.AutoUpdate
{
    // The updater's push listener and its downloaded-files toasts, as its App joins them.
    public class UpdaterPushAndFilesTests
    {
        [Fact]
        public void OnlySubscriptionMessagesAreRaised_WithTheirAccount()
        {
            var runner = new SequencedTaskRunner();
            var client = new GCMClient(new GcmClientConfiguration(), new FcmSubscribe("sender", null), runner,
                new GcmBackoffPolicy(), new global::QuareFen.Firebase.Storage.GCMStore(null, new FirebaseLogger(log4net.LogManager.GetLogger("test"))),
                new FirebaseLogger(log4net.LogManager.GetLogger("test")), new FcmKeyProvider());
            var listener = new FirebaseListener(client, runner, new MiraLor.Logging.Logger());
            var raised = new List<BrivoViaSubscriptionEventArgs>();
            listener.SubscriptionChanged += (s, e) => raised.Add(e);

            listener.ProcessMessage("{\"data\":{\"type\":\"filesystem\",\"payload\":\"{}\"}}");
            listener.ProcessMessage("not json");
            listener.ProcessMessage("{\"data\":{\"type\":\"subscription\",\"payload\":\"{\\\"change\\\":\\\"renewed\\\",\\\"accountId\\\":\\\"42\\\"}\"}}");
            listener.ProcessMessage("{\"data\":{\"type\":\"subscription\",\"payload\":\"{\\\"change\\\":\\\"expired\\\"}\"}}");

            Assert.Equal(2, raised.Count);
            Assert.Equal("renewed", raised[0].Change);
            Assert.Equal("42", raised[0].AccountId);
            Assert.False(raised[0].IsAccountAnonymous);
            Assert.True(raised[1].IsAccountAnonymous);
        }

        [Fact]
        public void ADownloadedDocumentIsToasted_OtherFilesAreNot()
        {
            var shown = DesktopNotificationManagerCompat.CreateToastNotifier().Shown;
            int before = shown.Count;
            var service = new ReceivedFilesNotificationService(Path.GetTempPath());

            service.OnFileArrived(Path.Combine(Path.GetTempPath(), "setup.exe"));
            service.OnFileArrived(Path.Combine(Path.GetTempPath(), "Budget.xlsx"));

            // The notifier is process-wide: other tests may show toasts meanwhile, so only this test's files are looked at.
            var xmls = Enumerable.Range(before, shown.Count - before).Select(i => shown[i].Content.GetXml()).ToList();
            Assert.Single(xmls, xml => xml.Contains("<text>Budget.xlsx</text>"));
            Assert.DoesNotContain(xmls, xml => xml.Contains("setup.exe"));
        }
    }
}
