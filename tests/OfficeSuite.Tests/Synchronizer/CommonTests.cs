using System;
using System.IO;
using System.Threading.Tasks;
using OfficeSuite.Tests.QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using Synchronizer.Common;
using Synchronizer.Common.Extensions;
using Synchronizer.Localization.Resources;
using Xunit;

namespace OfficeSuite.Tests.Synchronizer
{
    public class CommonTests
    {
        private static readonly string S = Path.DirectorySeparatorChar.ToString();

        [Fact]
        public void RelativePathDropsTheRootAndItsSeparator()
        {
            Assert.Equal("a" + S + "b", PathExtensions.GetRelativePath(S + "r", S + "r" + S + "a" + S + "b"));
            Assert.Throws<ArgumentException>(() => PathExtensions.GetRelativePath(S + "r", S + "other" + S + "a"));
            Assert.Equal("a" + S, PathExtensions.GetDirectoryName("a" + S + "b" + S));
            Assert.Equal(string.Empty, PathExtensions.GetDirectoryName("b"));
        }

        [Fact]
        public void AFolderBesideTheRootWhoseNameBeginsLikeItIsNotUnderIt()
        {
            Assert.Throws<ArgumentException>(() => PathExtensions.GetRelativePath(S + "Drive", S + "Drive2" + S + "a.docx"));
        }

        [Fact]
        public void TempNameKeepsTheExtensionAndFitsTheNameLimit()
        {
            string name = PathExtensions.GenerateTempName(new string('n', 300) + ".docx");

            Assert.Equal(255, name.Length);
            Assert.EndsWith(").docx", name);
            Assert.StartsWith("report (", PathExtensions.GenerateTempName("report.txt"));
        }

        [Fact]
        public void CloudPathOfAFolderEndsInOneSeparatorAndAFilesInNone()
        {
            var folder = new CloudNode("k1", true) { CloudRelativePath = "a" + S + "b" + S };
            var file = new CloudNode("k2", false) { CloudRelativePath = "a" + S + "b" + S, ParentKey = "k1", HeadRevision = "r1" };

            Assert.Equal("a" + S + "b" + S, folder.CloudRelativePath);
            Assert.Equal("a" + S + "b", file.CloudRelativePath);

            CloudNode copy = file.Copy();
            Assert.Equal(("k2", "k1", "r1", file.CloudRelativePath), (copy.Key, copy.ParentKey, copy.HeadRevision, copy.CloudRelativePath));
            Assert.False(copy.IsAtRootLevel());
            Assert.True(new LocalNode(7, 1, false).Copy().IsAtRootLevel());
            Assert.Throws<ArgumentNullException>(() => new SyncedNode(folder, null));
        }

        [Fact]
        public void ForgottenTaskThatFailsIsLoggedAsAWarning()
        {
            var logger = new RecordingLogger();

            global::Synchronizer.Common.Extensions.TaskExtensions.Forget(Task.FromException(new InvalidOperationException("boom")), logger);

            Assert.Equal(LogLevel.Warning, logger.Entries[0].Level);
            Assert.Contains("boom", logger.Entries[0].Message);
        }

        [Fact]
        public void DriveStringsAreFoundInTheLibrary()
        {
            Assert.NotNull(DriveStrings.OSS_MoveToTelreZoTelreZoFolderMissing);
        }
    }
}
