using System;
using System.IO;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.Logging;
using MiraLor.Settings;
using OfficeSuite.Settings;
using QuareFen.Configuration.LocalStorageSettings;
using Xunit;

namespace OfficeSuite.Tests.AppFramework
{
    /// <summary>
    /// A document reopens where it was left: its position is kept in the application settings.
    /// </summary>
    public class RecentDocumentPositionsTests : IDisposable
    {
        private class ApplicationSettingsRepository : SettingsRepository, IApplicationSettingsRepository
        {
            public ApplicationSettingsRepository(string fileName) : base(fileName, true, null) { }
        }

        private readonly string file = Path.Combine(Path.GetTempPath(), "officesuite-positions-" + Guid.NewGuid().ToString("N") + ".db");

        public void Dispose()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            File.Delete(file);
        }

        [Fact]
        public void EachDocumentReopensAtItsOwnPosition()
        {
            using (var repository = new ApplicationSettingsRepository(file))
            {
                var positions = new RecentDocumentPositionsService(new Logger(), repository);
                positions.SaveDocumentPosition(new LocalFileKey(@"C:\Docs\a.docx"), "page 3");
                positions.SaveDocumentPosition(new CloudFileKey("ann", "ann", "key-1"), "page 7");
            }

            using (var reopened = new ApplicationSettingsRepository(file))
            {
                var positions = new RecentDocumentPositionsService(new Logger(), reopened);
                Assert.True(positions.TryGetDocumentPosition(new LocalFileKey(@"c:\docs\A.docx"), out var local));
                Assert.Equal("page 3", local);
                Assert.True(positions.TryGetDocumentPosition(new CloudFileKey("bob", "ann", "key-1"), out var cloud));
                Assert.Equal("page 7", cloud);
                Assert.False(positions.TryGetDocumentPosition(new LocalFileKey(@"C:\Docs\b.docx"), out _));
            }
        }

        [Fact]
        public void NewDocumentKeepsNoPosition()
        {
            using var repository = new ApplicationSettingsRepository(file);
            var positions = new RecentDocumentPositionsService(new Logger(), repository);

            positions.SaveDocumentPosition(new NewFileKey("Document 1"), "page 2");

            Assert.False(positions.TryGetDocumentPosition(new NewFileKey("Document 1"), out var position));
            Assert.Null(position);
        }
    }
}
