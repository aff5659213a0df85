using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.FileSystemInteractions.Loading;
using MiraLor.FileSystemInteractions.XmlSerialization;
using Xunit;

namespace OfficeSuite.Tests.AppFramework
{
    /// <summary>
    /// The list of the files that the document programs have open, read back from its XML.
    /// </summary>
    public class OpenFilesListTests
    {
        private static MemoryStream Write(params OpenFile[] files)
        {
            var stream = new MemoryStream();
            new DataContractSerializer(typeof(OpenFiles)).WriteObject(stream, new OpenFiles { Files = files });
            return stream;
        }

        [Fact]
        public void OpenFilesAreReadBackWithTheirKeysAndStates()
        {
            var mapped = new LocalFileKey(@"C:\Docs\report.docx", new MappedFile("ann", "key-1"));
            var session = new MultiSessionLocalFileKey(@"C:\Docs\sheet.xlsx", 7);
            var stream = Write(
                new OpenFile { FileKey = mapped, State = FileState.OpenedModified, ProcessId = 11, TempDirectory = @"C:\Temp\a" },
                new OpenFile { FileKey = session, State = FileState.Recover, ProcessId = 12 });

            var files = new OpenFilesLoader(stream).Load().ToList();

            Assert.Equal(2, files.Count);
            Assert.Equal(mapped, files[0].FileKey);
            Assert.Equal("key-1", ((LocalFileKey)files[0].FileKey).MappedFile.FileKey);
            Assert.Equal(FileState.OpenedModified, files[0].State);
            Assert.Equal(@"C:\Temp\a", files[0].TempDirectory);
            Assert.Equal(session, files[1].FileKey);
            Assert.Equal(FileState.Recover, files[1].State);
        }

        [Fact]
        public void EmptyOrMissingListHasNoFiles()
        {
            Assert.Empty(new OpenFilesLoader(new MemoryStream()).Load());
            Assert.Empty(new OpenFilesLoader(null).Load());
        }

        [Fact]
        public void SessionKeysOfTheSamePathDifferBySession()
        {
            Assert.Equal(new MultiSessionLocalFileKey(@"C:\a.docx", 1), new MultiSessionLocalFileKey(@"C:\a.docx", 1));
            Assert.NotEqual(new MultiSessionLocalFileKey(@"C:\a.docx", 1), new MultiSessionLocalFileKey(@"C:\a.docx", 2));
            Assert.NotEqual<FileKey>(new LocalFileKey(@"C:\a.docx"), new LocalFileKey(@"c:\a.docx"));
        }

        [Fact]
        public void LocalFileMatchesTheCloudFileItIsMappedTo()
        {
            var key = new LocalFileKey(@"C:\a.docx", new MappedFile("ann", "key-1"));

            Assert.True(key.EqualsBy(new FileId("ann", "key-1")));
            Assert.False(key.EqualsBy(new FileId("ann", "key-2")));
            Assert.False(new LocalFileKey(@"C:\b.docx").EqualsBy(new FileId("ann", "key-1")));
        }
    }
}
