using System;
using System.IO;
using CommonServiceLocator;
using MiraLor;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Platform;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using Xunit;

namespace OfficeSuite.Tests.Framework
{
    /// <summary>
    /// The recent files store, as the spreadsheet's, word processor's and presentations' DependencyConfigs register it
    /// after the common registration: one store on the suite's recent files file, whose lists are kept per account.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class RecentFilesRegistrationTests
    {
        [Fact]
        public void TheRegisteredStoreKeepsEachAccountsListsApartOnTheSuitesFile()
        {
            using (new TempDataHome("recent-"))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(PathConstants.RecentFilesFileName));
                ((IServiceScope)ServiceScope.CreateApplicationScope())
                    .Services
                    .RegisterCommonLibraryDependencies(ProcessType.Sheets)
                    .RegisterRecentFilesRepository();

                var repository = ServiceLocator.Current.GetInstance<IRecentFilesRepository>();
                Assert.Same(repository, ServiceLocator.Current.GetInstance<IRecentFilesRepository>());

                repository.SaveLocalRecentData("someone@example.org", settings => settings.JsonData = "[\"a.xlsx\"]");
                repository.SaveCloudFavoriteData("someone@example.org", settings => settings.JsonData = "[\"b.docx\"]");

                Assert.Equal("[\"a.xlsx\"]", repository.GetLocalRecentData("someone@example.org"));
                Assert.Null(repository.GetLocalRecentData("other@example.org"));
                var all = repository.GetAllData("someone@example.org");
                Assert.Equal("[\"b.docx\"]", all.CloudFavorites);
                Assert.Null(all.CloudRecents);
                Assert.True(File.Exists(PathConstants.RecentFilesFileName));
                repository.Dispose();
            }
        }
    }
}
