using System;
using System.Collections.Generic;
using System.IO;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Storage;

namespace OfficeSuite.Tests.Organizer.Storage
{
    /// <summary>
    /// A data folder of its own for the Organizer's stores, the settings and logger that the storage
    /// services are built with, and the providers the program registers.
    /// </summary>
    internal sealed class StorageFixture : IDisposable
    {
        public StorageFixture()
        {
            Settings = new FolderSettings(Path.Combine(Path.GetTempPath(), "officesuite-storage-" + Guid.NewGuid().ToString("N")));
            Directory.CreateDirectory(Settings.DataDirectory);
            FileProvider = new StorageFileProvider(Settings);
            ConnectionProvider = new SQLiteConnectionProvider(Logger, new SQLiteConnectionStringProvider(FileProvider), FileProvider);
        }

        public FolderSettings Settings { get; }

        public RecordingLogger Logger { get; } = new RecordingLogger();

        public StorageFileProvider FileProvider { get; }

        public SQLiteConnectionProvider ConnectionProvider { get; }

        public Account LocalAccount => new Account(1, Settings.LocalAccountGuid);

        public void Dispose()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Directory.Delete(Settings.DataDirectory, true);
        }

        internal sealed class FolderSettings(string dataDirectory) : GlobalSettings
        {
            protected override string OfficeSuiteLocalAppDataDirectory => dataDirectory;
            protected override string OfficeSuiteLocalTempDirectory => dataDirectory;
            public override string DataDirectory => dataDirectory;
            public override string AttachmentsCacheDirectory => Path.Combine(dataDirectory, "Attachments");
            public override string CacheDirectory => Path.Combine(dataDirectory, "Cache");
        }

        internal sealed class RecordingLogger : ILogger
        {
            public List<string> Entries { get; } = new List<string>();

            public void Log(LogType logtype, string message, params object[] details) => Entries.Add(logtype + ": " + message);
            public void Log(LogType logtype, string message) => Entries.Add(logtype + ": " + message);
            public void Log(string message) => Entries.Add(message);
            public void LogException(Exception ex) => Entries.Add("Exception: " + ex.Message);
        }
    }
}
