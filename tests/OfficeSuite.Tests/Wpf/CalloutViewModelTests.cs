using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.Tests.QuareFen;
using QuareFen.Wpf.Controls.Callouts;
using Xunit;

namespace OfficeSuite.Tests.Wpf
{
    public class CalloutViewModelTests
    {
        [Fact]
        public void Confirm_RaisesConfirmClickedWhileOpenThenClosesGracefully()
        {
            var callout = new SimpleCalloutViewModel("tip") { IsOpen = true };
            var seen = new List<string>();
            callout.ConfirmClicked += (s, e) => seen.Add("confirm open=" + callout.IsOpen);
            callout.Closed += (s, e) => seen.Add("closed graceful=" + callout.IsClosedGracefully);

            callout.ConfirmCommand.Execute();

            Assert.Equal(new[] { "confirm open=True", "closed graceful=False" }, seen);
            Assert.False(callout.IsOpen);
            Assert.True(callout.IsClosedGracefully);
        }

        [Fact]
        public void Closed_IsRaisedOnlyWhenAnOpenCalloutCloses()
        {
            var callout = new CalloutViewModel("tip");
            var closings = 0;
            callout.Closed += (s, e) => closings++;

            callout.IsOpen = false;
            callout.IsOpen = true;
            callout.IsOpen = true;
            callout.IsOpen = false;

            Assert.Equal(1, closings);
        }

        [Fact]
        public async Task Forget_LogsTheFaultOfWorkNobodyAwaits()
        {
            var logger = new RecordingLogger();

            Task.FromException(new InvalidOperationException("lost")).Forget(logger);
            await Task.Delay(50);

            Assert.Contains(logger.Entries, e => e.Message.Contains("lost"));
        }
    }
}
