using System;
using System.IO;
using QuareFen.Feedback;
using Xunit;

namespace OfficeSuite.Tests.QuareFen.Feedback
{
    public class FeedbackFileSweeperTests
    {
        [Fact]
        public void DeletesOnlyFeedbackFilesOlderThanTheKeptSpanAndTheFoldersLeftEmpty()
        {
            string root = Path.Combine(Path.GetTempPath(), "feedback-sweep-" + Guid.NewGuid().ToString("N"));
            string oldSession = Path.Combine(root, "old");
            string newSession = Path.Combine(root, "new");
            Directory.CreateDirectory(oldSession);
            Directory.CreateDirectory(newSession);
            string oldFile = Path.Combine(oldSession, "recording.mp4");
            string newFile = Path.Combine(newSession, "recording.mp4");
            File.WriteAllText(oldFile, "old");
            File.WriteAllText(newFile, "new");
            File.SetLastWriteTimeUtc(oldFile, DateTime.UtcNow.AddDays(-8));

            try
            {
                new FeedbackFileSweeper(root, TimeSpan.FromDays(7), null).SweepInBackground().Wait();

                Assert.False(File.Exists(oldFile));
                Assert.False(Directory.Exists(oldSession));
                Assert.True(File.Exists(newFile));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
