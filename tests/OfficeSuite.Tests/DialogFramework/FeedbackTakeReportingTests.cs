using System;
using System.Collections.Generic;
using System.IO;
using MiraLor;
using MiraLor.Feedback;
using QuareFen.Feedback;
using QuareFen.Localization.Resources;
using Xunit;

namespace OfficeSuite.Tests.DialogFramework
{
    /// <summary>
    /// The replies the feedback recorder gives when sending a take ends: retry on failure, the save
    /// option only for a take whose video is on disk, nothing at all for a cancelled take without one.
    /// </summary>
    public class FeedbackTakeReportingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "FeedbackTakeReportingTests" + Guid.NewGuid().ToString("N"));
        private readonly List<string[]> asked = new List<string[]>();

        public FeedbackTakeReportingTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private FeedbackSubmission Take(bool withVideo)
        {
            string video = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".mp4");
            if (withVideo)
            {
                File.WriteAllText(video, "take");
            }

            return new FeedbackSubmission(video, TimeSpan.FromSeconds(12), "help_menu", false, null, null, null);
        }

        private FeedbackTakeReporting.AskQuestion Answer(GaldeTixResult result)
        {
            return (message, image, first, second, third) =>
            {
                asked.Add(new[] { message, first, second, third });
                return result;
            };
        }

        [Fact]
        public void AFailedSendRetriesOnTheFirstButtonAndOffersTheVideoOnlyWhenItIsOnDisk()
        {
            bool retried = false;
            Assert.False(FeedbackTakeReporting.ReportFailure(Take(withVideo: true), Answer(GaldeTixResult.DefaultButton), () => retried = true));
            Assert.True(retried);
            Assert.Equal(new[] { SharedStrings.RecordFeedbackSendFailedMessage, SharedStrings.RecordFeedbackRetrySending,
                SharedStrings.GeneralDialog_OK, SharedStrings.RecordFeedbackSaveVideo }, asked[0]);

            retried = false;
            Assert.False(FeedbackTakeReporting.ReportFailure(Take(withVideo: false), Answer(GaldeTixResult.CancelButton), () => retried = true));
            Assert.False(retried);
            Assert.Null(asked[1][3]);
        }

        [Fact]
        public void ACancelledTakeWithoutAVideoIsNotReportedAndOneWithAVideoIsKeptUnlessSaved()
        {
            Assert.False(FeedbackTakeReporting.ReportCancelled(Take(withVideo: false), Answer(GaldeTixResult.MiddleButton)));
            Assert.Empty(asked);

            FeedbackSubmission take = Take(withVideo: true);
            Assert.False(FeedbackTakeReporting.ReportCancelled(take, Answer(GaldeTixResult.DefaultButton)));
            Assert.Equal(SharedStrings.RecordFeedbackCancelledMessage, asked[0][0]);
            Assert.True(File.Exists(take.VideoPath));

            FeedbackTakeReporting.Delete(take);
            Assert.False(File.Exists(take.VideoPath));
        }

        [Fact]
        public void CopyingTheVideoGivesTheErrorTextInsteadOfThrowing()
        {
            FeedbackSubmission take = Take(withVideo: true);
            string saved = Path.Combine(folder, "saved.mp4");

            Assert.Null(FeedbackTakeReporting.Copy(take.VideoPath, saved));
            Assert.Equal("take", File.ReadAllText(saved));
            Assert.NotNull(FeedbackTakeReporting.Copy(take.VideoPath, Path.Combine(folder, "missing", "saved.mp4")));
        }
    }
}
