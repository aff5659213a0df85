using System;
using System.IO;
using System.Linq;
using CommonServiceLocator;
using MiraLor;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using QuareFen.Windows.Diagnostics;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage.Loading;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage.Saving;
using QuareFen.RecentFiles.JsonSerialization;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    /// <summary>
    /// The document window's recent folders: the holder's limit and order, and the JSON file they are kept in.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class RecentFoldersTests
    {
        private static readonly DateTime Monday = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);

        private static RecentFolder Folder(string path, int daysAfterMonday) =>
            new RecentFolder { Path = path, AccessDateUtc = Monday.AddDays(daysAfterMonday) };

        /// <summary>
        /// The storage that the document programs' common registration gives the Save As dialog and the file saver:
        /// a folder saved to is kept in the signed-out user's file, and forgotten when removed.
        /// </summary>
        [Fact]
        public void TheProgramsStorageKeepsTheFoldersSavedToInTheUsersFile()
        {
            using (new TempDataHome("recent-folders-"))
            {
                ((IServiceScope)ServiceScope.CreateApplicationScope())
                    .Services
                    .RegisterCommonDependencies(ProcessType.Documents);
                IRecentFoldersStorage storage = ServiceLocator.Current.GetInstance<Func<IRecentFoldersStorage>>()();

                storage.AddOrUpdateRecentFolder(@"C:\Reports");
                storage.AddOrUpdateRecentFolder(@"D:\Letters");
                storage.RemoveFolder(@"C:\Reports");

                // A new storage (transient) reads the file back; the data folder is the product's, fixed at its first use in the process.
                Assert.Equal(new[] { @"D:\Letters" }, ServiceLocator.Current.GetInstance<IRecentFoldersStorage>().GetFolders().RecentFolders.Select(f => f.Path));
            }
        }

        [Fact]
        public void FoldersAreSavedAndLoadedBackWithTheirAccessDates()
        {
            var holder = new LocalFoldersHolder(10);
            holder.AddOrReplaceFolder(@"C:\Reports", Folder(@"C:\Reports", 0));
            holder.AddOrReplaceFolder(@"D:\Letters", Folder(@"D:\Letters", 3));

            using (var stream = new StreamWriter(new MemoryStream()))
            {
                new RecentFoldersSaver(stream).Save(holder);
                stream.Flush();
                stream.BaseStream.Position = 0;

                var loaded = new LocalFoldersHolder(10);
                new RecentFoldersLoader(new StreamReader(stream.BaseStream)).Load(loaded);

                Assert.Equal(new[] { @"C:\Reports", @"D:\Letters" }, loaded.RecentFolders.Select(f => f.Path).OrderBy(p => p));
                Assert.True(loaded.TryGetFolder(@"D:\Letters", out RecentFolder letters));
                Assert.Equal(Monday.AddDays(3), letters.AccessDateUtc);
            }
        }

        [Fact]
        public void AddingPastTheLimitDropsTheFolderUsedLongestAgo()
        {
            var holder = new LocalFoldersHolder(2);
            holder.AddOrReplaceFolder("a", Folder("a", 1));
            holder.AddOrReplaceFolder("b", Folder("b", 0));
            holder.AddOrReplaceFolder("c", Folder("c", 2));

            Assert.Equal(new[] { "a", "c" }, holder.RecentFolders.Select(f => f.Path).OrderBy(p => p));
        }

        [Fact]
        public void AddingAKnownPathReplacesItsEntryWithoutEvictingAnother()
        {
            var holder = new LocalFoldersHolder(2);
            holder.AddOrReplaceFolder("a", Folder("a", 0));
            holder.AddOrReplaceFolder("b", Folder("b", 1));
            holder.AddOrReplaceFolder("a", Folder("a", 5));

            Assert.Equal(2, holder.RecentFolders.Count());
            Assert.True(holder.TryGetFolder("a", out RecentFolder a));
            Assert.Equal(Monday.AddDays(5), a.AccessDateUtc);
            Assert.True(holder.RemoveFolder("b"));
            Assert.False(holder.TryGetFolder("b", out _));
        }

        [Fact]
        public void LoadingKeepsTheHoldersLimitAndIgnoresAFileThatIsNotJson()
        {
            string json = "{\"Folders\":[{\"Path\":\"a\",\"AccessDateUtc\":\"2026-03-02T09:00:00Z\"},"
                + "{\"Path\":\"b\",\"AccessDateUtc\":\"2026-03-04T09:00:00Z\"},"
                + "{\"Path\":\"c\",\"AccessDateUtc\":\"2026-03-03T09:00:00Z\"}]}";
            var holder = new LocalFoldersHolder(2);
            new RecentFoldersLoader(new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(json)))).Load(holder);

            Assert.Equal(new[] { "b", "c" }, holder.RecentFolders.Select(f => f.Path).OrderBy(p => p));

            new RecentFoldersLoader(new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("not json")))).Load(holder);
            Assert.Equal(2, holder.RecentFolders.Count());
        }

        [Fact]
        public void AHolderWithoutRoomIsRefused()
        {
            Assert.Throws<ArgumentException>(() => new LocalFoldersHolder(0));
        }
    }
}
