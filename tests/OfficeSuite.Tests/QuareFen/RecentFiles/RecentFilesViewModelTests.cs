using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MiraLor.BrivoVia.Features;
using MiraLor.Logging;
using MiraLor.RecentFiles.DataFilters;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.RecentFiles.ViewModels;
using OfficeSuite.Tests.AppMode;
using QuareFen.BrivoVia;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Presentation.RecentFiles;
using Xunit;

namespace OfficeSuite.Tests.QuareFen.RecentFiles
{
    public class RecentFilesViewModelTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "officesuite-recents-" + Guid.NewGuid().ToString("N") + ".db");
        private static readonly string Docs = Path.Combine(Path.GetTempPath(), "Docs") + Path.DirectorySeparatorChar;
        private readonly RecentFilesRepository repository;
        private readonly RecentFilesService service;
        private readonly RecentFilesViewModel viewModel;

        public RecentFilesViewModelTests()
        {
            var brivoVia = new BrivoViaService(null, null, null, ApplicationModeTests.Mode(), new ProductFeatures(), new NoActivationKey(), "device");
            var filter = new RecentFileFilter("documents");
            filter.AddSupportedExtensions(new[] { ".docx" });
            repository = new RecentFilesRepository(file, null);
            service = new RecentFilesService(brivoVia.User, repository, brivoVia, filter, new Logger(), new SteppingClock());
            viewModel = new RecentFilesViewModel(brivoVia, filter, user => service);
        }

        public void Dispose()
        {
            repository.Dispose();
            File.Delete(file);
        }

        [Fact]
        public async Task FilesOpenedWithoutSigningInAreListedNewestFirst()
        {
            service.AddOrUpdateRecentFile(Docs + "Report.docx");
            service.AddOrUpdateRecentFile(Docs + "Budget.xlsx");
            service.AddOrUpdateRecentFile("owner", "key1", "Owner", "Plan.docx", "read");

            await viewModel.LoadAsync();

            Assert.Equal(new[] { "Plan.docx", "Budget.xlsx", "Report.docx" }, viewModel.Files.Select(f => f.Name));
            Assert.IsType<RecentSharedLinkViewModel>(viewModel.Files[0]);
            Assert.Equal(Docs + "Budget.xlsx", ((RecentLocalFileViewModel)viewModel.Files[1]).FilePath);
        }

        [Fact]
        public async Task TheFilterKeepsThePinnedFilesOrThoseOfTheApplicationsTypes()
        {
            service.AddOrUpdateRecentFile(Docs + "Report.docx");
            service.AddOrUpdateRecentFile(Docs + "Budget.xlsx");
            service.PinRecentFile(Docs + "Budget.xlsx");

            viewModel.SetFilter(RecentsType.Favorites);
            await viewModel.LoadAsync();
            Assert.Equal(new[] { "Budget.xlsx" }, viewModel.Files.Select(f => f.Name));

            viewModel.SetFilter(RecentsType.OfficeSuite);
            await viewModel.LoadAsync();
            Assert.Equal(new[] { "Report.docx" }, viewModel.Files.Select(f => f.Name));
        }

        /// <summary>
        /// Each read is a minute after the one before, so the files' order does not hang on the clock's resolution.
        /// </summary>
        private sealed class SteppingClock : IDateTimeProvider
        {
            private DateTime now = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            public DateTime UtcNow => now = now.AddMinutes(1);

            public DateTime Now => UtcNow;

            public DateTime Today => UtcNow.Date;
        }

        private sealed class ProductFeatures : IProductRelevantFeatures
        {
            public IEnumerable<string> Features { get; } = new string[0];
            public IEnumerable<string> MainFeatures { get; } = new string[0];
        }

        private sealed class NoActivationKey : IActivationKeyProvider
        {
            public bool TryGetActivationKey(out string activationKey)
            {
                activationKey = null;
                return false;
            }
        }
    }
}
