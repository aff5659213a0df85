using System;
using System.IO;
using log4net;
using log4net.Repository.Hierarchy;
using OfficeSuite.ApplicationLauncher.Logging;
using Xunit;

namespace OfficeSuite.Tests.ApplicationLauncher
{
    public class Log4NetLoggerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public Log4NetLoggerTests() => Directory.CreateDirectory(folder);

        public void Dispose()
        {
            // Each Log4NetLogger adds its appender to the root logger: take it off again.
            var root = ((Hierarchy)LogManager.GetRepository(typeof(Log4NetLogger).Assembly)).Root;
            root.RemoveAppender("RollingFileAppender")?.Close();
            Directory.Delete(folder, true);
        }

        private ILogger Create(LogType show, out string file)
        {
            file = Path.Combine(folder, "Logs", "Application Launcher.log");
            return new Log4NetLogger(new LoggerSettings { ShowLogTypes = show, LogFileName = file, AllowMultiProcessWrite = true });
        }

        private static string Read(string file)
        {
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void WritesOnlyTheTypesItsMaskShows()
        {
            var logger = Create(LogType.Info | LogType.Error, out var file);

            logger.Log(LogType.Info, "Exe full path: {0}", @"C:\suite.exe");
            logger.Log(LogType.Debug, "hidden debug");
            logger.Log(LogType.Warning, "hidden warning");
            logger.Log(LogType.Error, "Failed to get install location");
            logger.Log("always written");

            string text = Read(file);
            Assert.Contains(@"INFO  ", text);
            Assert.Contains(@"Exe full path: C:\suite.exe", text);
            Assert.Contains("ERROR", text);
            Assert.Contains("Failed to get install location", text);
            Assert.Contains("always written", text);
            Assert.DoesNotContain("hidden", text);
        }

        [Fact]
        public void AZeroMaskShowsEveryType()
        {
            var logger = Create(0, out var file);

            logger.Log(LogType.Debug, "debug shown");

            Assert.Contains("debug shown", Read(file));
        }

        [Fact]
        public void KeepsBracesWithoutDetailsAndDropsAMessageThatFailsToFormat()
        {
            var logger = Create(LogType.All, out var file);

            logger.Log(LogType.Info, "Open '{module}'");
            logger.Log(LogType.Info, "bad {1} format", "only one");

            string text = Read(file);
            Assert.Contains("Open '{module}'", text);
            Assert.DoesNotContain("bad", text);
        }

        [Fact]
        public void LogsAnExceptionWithItsInnerExceptions()
        {
            var logger = Create(LogType.All, out var file);

            logger.LogException(new InvalidOperationException("outer", new IOException("inner")));

            string text = Read(file);
            Assert.Contains("Exception: ---------- EXCEPTION -----------", text);
            Assert.Contains("----------------- InnerException -------------------", text);
            Assert.True(text.IndexOf("outer", StringComparison.Ordinal) < text.LastIndexOf("System.IO.IOException: inner", StringComparison.Ordinal));
        }

        [Fact]
        public void HidesExceptionsWhenTheMaskLeavesThemOut()
        {
            var logger = Create(LogType.Error, out var file);

            logger.LogException(new InvalidOperationException("outer"));
            logger.Log(LogType.Error, "error shown");

            string text = Read(file);
            Assert.DoesNotContain("outer", text);
            Assert.Contains("error shown", text);
        }
    }
}
