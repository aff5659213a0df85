using System;
using System.IO;
using System.Linq;
using System.Threading;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.CoreImplementation;
using Synchronizer.FileSystem.Exceptions;
using Xunit;

namespace OfficeSuite.Tests.Synchronizer
{
    public class FileSystemFacadeTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "officesuite-fs-" + Guid.NewGuid().ToString("N"));
        private readonly IFileSystemFacade fileSystem = new FileSystemFacade();

        public FileSystemFacadeTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string Write(string relativePath, string text = "content")
        {
            string path = Path.Combine(root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void CopyKeepsAnExistingTargetUnlessAskedToOverwrite()
        {
            string source = Write("a.txt", "new");
            string target = Write("b.txt", "old");

            Assert.Throws<IOException>(() => fileSystem.CopyFile(source, target));
            Assert.Equal("old", File.ReadAllText(target));

            fileSystem.CopyFile(source, target, true);
            Assert.Equal("new", File.ReadAllText(target));
        }

        [Fact]
        public void MoveAndRenameTakeTheItemAway()
        {
            string file = Write("docs/a.txt");
            fileSystem.MoveFile(file, Path.Combine(root, "docs", "renamed.txt"));
            fileSystem.MoveDirectory(Path.Combine(root, "docs"), Path.Combine(root, "papers"));

            Assert.False(fileSystem.FileOrDirectoryExists(Path.Combine(root, "docs")));
            Assert.True(fileSystem.FileExists(Path.Combine(root, "papers", "renamed.txt")));
            Assert.Throws<FileNotFoundException>(() => fileSystem.MoveFile(file, Path.Combine(root, "x.txt")));
        }

        [Fact]
        public async System.Threading.Tasks.Task AsyncCopyGivesTheCopyTheSourceTimes()
        {
            string source = Write("a.txt");
            File.SetLastWriteTimeUtc(source, new DateTime(2020, 3, 4, 5, 6, 7, DateTimeKind.Utc));

            FileTimes times = await fileSystem.CopyFileAsync(source, Path.Combine(root, "b.txt"), false, CancellationToken.None);

            Assert.Equal(new DateTime(2020, 3, 4, 5, 6, 7, DateTimeKind.Utc), times.LastWriteTimeUtc);
            Assert.False(fileSystem.IsFileTouched(Path.Combine(root, "b.txt"), times.LastWriteTimeUtc, "content".Length));
            Assert.True(fileSystem.IsFileTouched(Path.Combine(root, "b.txt"), times.LastWriteTimeUtc, 1));
        }

        [Fact]
        public async System.Threading.Tasks.Task FullDiskIsReportedAsNotEnoughDiskSpace()
        {
            string source = Write("big.bin", new string('x', 200000));

            await Assert.ThrowsAsync<NotEnoughDiskSpaceException>(() => fileSystem.CopyFileAsync(source, "/dev/full", true, CancellationToken.None));
        }

        [Fact]
        public void EnumerationLeavesOutIgnoredNamesWithTheirContents()
        {
            Write("a.txt");
            Write("sub/b.txt");
            Write(".telrezo.cache/c.txt");
            Write("sub/desktop.ini");
            Func<string, bool> ignore = name => name == SpecialNames.DriveCacheDirectory || name == SpecialNames.DesktopIni;

            var entries = fileSystem.EnumerateFileSystemEntries(root, "*", ignore).Select(path => path.Substring(root.Length + 1)).OrderBy(x => x);
            var folders = fileSystem.EnumerateDirectoriesData(root, "*", ignore).ToList();

            Assert.Equal(new[] { "a.txt", "sub", Path.Combine("sub", "b.txt") }, entries);
            Assert.Equal(root, folders[0].Path);
            Assert.Equal(2, folders.Count);
        }

        [Fact]
        public void FolderWithOnlyIgnoredNamesCountsAsEmptyAndCleaningKeepsTheFolder()
        {
            Write("sync/desktop.ini");
            string folder = Path.Combine(root, "sync");
            Assert.True(fileSystem.IsDirectoryEmpty(folder, new[] { "DESKTOP.INI" }));

            Write("sync/inner/a.txt");
            Assert.False(fileSystem.IsDirectoryEmpty(folder, new[] { "desktop.ini" }));

            fileSystem.CleanDirectory(folder);
            Assert.True(fileSystem.DirectoryExists(folder));
            Assert.True(fileSystem.IsDirectoryEmpty(folder, new string[0]));
        }

        [Fact]
        public void FileHeldWithoutSharingIsLocked()
        {
            string file = Write("held/a.txt");
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.True(fileSystem.IsFileLocked(file, true));
                Assert.True(fileSystem.IsDirectoryLocked(Path.Combine(root, "held")));
            }

            Assert.False(fileSystem.IsFileLocked(file, false));
        }

        [Fact]
        public void RecycleOrDeleteRemovesAFolder()
        {
            Write("old/a.txt");

            fileSystem.MoveToRecycleBinOrDelete(Path.Combine(root, "old"));

            Assert.False(fileSystem.DirectoryExists(Path.Combine(root, "old")));
        }
    }
}
