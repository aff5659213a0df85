using System.IO;
using CommonServiceLocator;
using MiraLor;
using MiraLor.FileSystemInteractions.XmlSerialization;
using Xunit;

namespace OfficeSuite.Tests.Presentations
{
    /// <summary>
    /// The presentations program's start with no arguments (SlidesStartupCommandFactory's OpenNewFileCommand) opens no new
    /// presentation while a crashed session's files wait for recovery, which the recovery files manager that the program
    /// registers tells it. The command and the factory hold the window (WPF, which Mono lacks), so the test stops at the
    /// manager: a presentation that a process no longer running left modified waits; one it left unmodified does not.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class SlidesRecoveryTests
    {
        /// <summary>A process id that no running process has (ids are multiples of 4 on Windows, and far below this on Linux).</summary>
        private const int CrashedProcessId = int.MaxValue - 2;

        [Fact]
        public void ACrashedSessionsModifiedPresentationWaitsForRecoveryAtTheStart()
        {
            using (var home = new TempDataHome("slides-recovery-"))
            {
                var locator = DocumentFramework.DocumentProgramsStartTests.Setup("Slides");
                var recovery = Assert.IsType<RecoveryFilesManager>(locator.GetInstance<IRecoveryFilesManager>());
                var key = new LocalFileKey(Path.Combine(home.Folder, "Quarterly Review.pptx"));

                recovery.Add(key, FileState.Opened, CrashedProcessId);
                try
                {
                    Assert.False(recovery.HasFilesForRecovery());

                    recovery.ChangeState(key, FileState.OpenedModified);
                    Assert.True(recovery.HasFilesForRecovery());
                }
                finally
                {
                    // The open files list is the process's (its folder is read once): the other tests find it empty.
                    recovery.Remove(key);
                }
            }
        }
    }
}
