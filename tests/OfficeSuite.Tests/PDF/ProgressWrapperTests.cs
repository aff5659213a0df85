using System;
using System.Collections.Generic;
using PDF.Controls.Helpers;
using Xunit;

namespace OfficeSuite.Tests.PDF
{
    public class ProgressWrapperTests
    {
        private class Recorder : IProgress<float>
        {
            public List<float> Values = new List<float>();
            public void Report(float value) => Values.Add(value);
        }

        [Fact]
        public void SubTaskProgressLandsInItsSliceOfTheWhole()
        {
            var whole = new Recorder();
            var secondHalf = new ProgressWrapper(whole, 0.5, 2);

            secondHalf.Report(0f);
            secondHalf.Report(0.5f);
            secondHalf.Report(1f);

            Assert.Equal(new[] { 0.5f, 0.75f, 1f }, whole.Values);
        }
    }
}
