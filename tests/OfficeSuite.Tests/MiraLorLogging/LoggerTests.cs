using System;
using System.Diagnostics;
using System.IO;
using MiraLor.Logging;
using Xunit;

namespace OfficeSuite.Tests.MiraLorLogging
{
    public class LoggerTests
    {
        [Fact]
        public void ErrorWithExceptionIsWrittenToTheLogAtErrorLevel()
        {
            var output = new StringWriter();
            var listener = new TextWriterTraceListener(output);
            Trace.Listeners.Add(listener);
            try
            {
                string file = "settings {1}.json";
                new Logger().LogError($"Could not open {file}", new IOException("disk is full"));
                listener.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            string text = output.ToString();
            Assert.Contains("Error [MiraLor] Could not open settings {1}.json", text);
            Assert.Contains("disk is full", text);
        }
    }
}
