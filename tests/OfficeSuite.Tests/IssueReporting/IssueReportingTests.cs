using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using MiraLor.IssueReporting;
using OfficeSuite.Settings;
using QuareFen.IssueReporting;
using QuareFen.IssueReporting.Collection;
using QuareFen.IssueReporting.Upload;
using QuareFen.Logging;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.IssueReporting;
using Xunit;

namespace OfficeSuite.Tests.IssueReporting
{
    /// <summary>
    /// The send-diagnostic-logs dialog on the pieces that the programs' issue-reporting registrations join.
    /// </summary>
    public class IssueReportingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-issue-report-" + Guid.NewGuid().ToString("N"));
        private readonly ManualClock clock = new ManualClock(new DateTimeOffset(2026, 3, 2, 10, 0, 0, TimeSpan.Zero));
        private readonly NullLogger logger = new NullLogger();
        private readonly IssueReportOrigin origin = new IssueReportOrigin("Spreadsheets", "Office Suite", "1.2.3", "Sideloading", "device-1");

        public IssueReportingTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "logs", "nested"));
            File.WriteAllText(Path.Combine(folder, "logs", "app.log"), "started");
            File.WriteAllText(Path.Combine(folder, "logs", "nested", "mail.log"), "synced");
        }

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public async Task SavingTheLogs_WritesOneArchiveOfTheLogFoldersTheDeviceAndTheIncludedDocument()
        {
            using var settings = new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);
            var picker = new Picker(Path.Combine(folder, "saved.zip"));
            var copies = 0;
            var request = new IssueReportRequest(IssueReportEntryPoint.HelpMenu, "Budget.xlsx", async (target, token) =>
            {
                copies++;
                var copy = Path.Combine(target, "Budget.xlsx");
                File.WriteAllText(copy, "cells");
                return await Task.FromResult(copy);
            }, "user@example.com");

            using var dialog = Dialog(request, settings, picker);
            dialog.IncludeDocument = true;
            await dialog.SaveAsync();

            Assert.Equal(IssueReportState.Saved, dialog.State);
            Assert.True(dialog.IsSavingToFile);
            Assert.Equal(1, copies);
            Assert.StartsWith("Office_Suite-20260302-100000-", picker.OfferedName);
            using (var archive = ZipFile.OpenRead(picker.Path))
            {
                var entries = archive.Entries.ToDictionary(e => e.FullName, e => new StreamReader(e.Open()).ReadToEnd());
                Assert.Equal("started", entries["Product/app.log"]);
                Assert.Equal("synced", entries["Product/nested/mail.log"]);
                Assert.Equal("cells", entries["Document/Budget.xlsx"]);
                Assert.Contains("Email: user@example.com", entries["report.txt"]);
                Assert.Contains("Device: device-1", entries["report.txt"]);
            }

            // The collected archive in the temp folder goes with the dialog.
            var collected = Directory.GetFiles(IssueReportCollector.WorkFolder, picker.OfferedName, SearchOption.AllDirectories).Single();
            dialog.Dispose();
            Assert.False(File.Exists(collected));
        }

        [Fact]
        public async Task SendingIsRefusedWithinAnHourOfTheLastSend_AndAFailedSendDoesNotCount()
        {
            using var settings = new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);
            var throttle = new IssueReportThrottle(settings, clock, logger);
            var request = new IssueReportRequest(IssueReportEntryPoint.OfficeMenu, null, null, null);

            // The upload cannot be had: the send fails and the hour does not start.
            using (var dialog = Dialog(request, settings, new Picker(null)))
            {
                await dialog.SendAsync();
                Assert.Equal(IssueReportState.SendFailed, dialog.State);
                Assert.False(dialog.HasDocument);
            }

            Assert.True(throttle.AllowsSending);

            throttle.RecordSent();
            clock.Now = clock.Now.AddMinutes(59);
            Assert.False(throttle.AllowsSending);
            using (var dialog = Dialog(request, settings, new Picker(null)))
            {
                await dialog.SendAsync();
                Assert.Equal(IssueReportState.Throttled, dialog.State);
            }

            clock.Now = clock.Now.AddMinutes(1);
            Assert.True(throttle.AllowsSending);

            // A clock set back before the last send does not lock sending out.
            clock.Now = clock.Now.AddHours(-3);
            Assert.True(throttle.AllowsSending);
        }

        [Fact]
        public async Task ACancelledSaveGoesBackToReadyAndAFailedWriteEndsAsSaveFailed()
        {
            using var settings = new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);
            var request = new IssueReportRequest(IssueReportEntryPoint.HelpMenu, null, null, null);

            using (var dialog = Dialog(request, settings, new Picker(null)))
            {
                await dialog.SaveAsync();
                Assert.Equal(IssueReportState.Ready, dialog.State);
                Assert.False(dialog.ShowFileCommand.CanExecute());
            }

            using (var dialog = Dialog(request, settings, new Picker(Path.Combine(folder, "missing", "saved.zip"))))
            {
                await dialog.SaveAsync();
                Assert.Equal(IssueReportState.SaveFailed, dialog.State);
            }
        }

        private SendDiagnosticLogsViewModel Dialog(IssueReportRequest request, ISharedSettingsRepository settings, IIssueReportFilePicker picker)
        {
            // Joined as RegisterIssueReportingDependencies joins them.
            var hooks = new ConfiguredIssueReportTestHooks();
            var sources = new Sources(new IssueReportLogSource(Path.Combine(folder, "logs"), "Product"), new IssueReportLogSource(Path.Combine(folder, "none"), "Absent"));
            var collector = new SimulatedIssueReportCollector(new IssueReportCollector(sources, origin, clock, logger), hooks);
            var uploader = new GoogleCloudStorageUploader(new System.Net.Http.HttpClient(), new ServiceAccountUploadAuthorization(), new SentryIssueReportNotifier(), origin, clock, logger);
            var delivery = new SimulatedIssueReportDelivery(uploader, new LocalIssueReportWriter(logger), hooks, logger);
            var service = new IssueReportService(collector, delivery, delivery, IssueReportProgressWeights.Default);
            return new SendDiagnosticLogsViewModel(request, service, picker, hooks, new IssueReportThrottle(settings, clock, logger), new Session());
        }

        private sealed class ManualClock : TimeProvider
        {
            public ManualClock(DateTimeOffset now) => Now = now;

            public DateTimeOffset Now { get; set; }

            public override DateTimeOffset GetUtcNow() => Now;
        }

        private sealed class Sources : IIssueReportLogSources
        {
            private readonly IssueReportLogSource[] sources;

            public Sources(params IssueReportLogSource[] sources) => this.sources = sources;

            public IReadOnlyList<IssueReportLogSource> Enumerate() => sources;
        }

        private sealed class Picker : IIssueReportFilePicker
        {
            public Picker(string path) => Path = path;

            public string Path { get; }

            public string OfferedName { get; private set; }

            public Task<string> PickFileAsync(IssueReport report, IssueReportPackage collected)
            {
                OfferedName = collected.Name;
                return Task.FromResult(Path);
            }

            public void ShowFile(string path)
            {
            }
        }

        private sealed class Session : IDialogSession
        {
            public void Close()
            {
            }
        }
    }
}
