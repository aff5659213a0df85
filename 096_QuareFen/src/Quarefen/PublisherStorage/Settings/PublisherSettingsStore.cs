using System;
using System.IO;
using System.Text.Json;
using QuareFen.Windows;
using Quarefen.PublisherStorage.Data;
using Quarefen.PublisherStorage.EventArguments;

namespace Quarefen.PublisherStorage.Settings
{
    /// <summary>
    /// Keeps the publisher settings as JSON in one file (by default PublisherFilePaths'
    /// Settings.json) and watches it, so a change that another program writes is raised too. A
    /// missing or unreadable file reads as default settings.
    /// </summary>
    public class PublisherSettingsStore : IPublisherSettingsStore, IDisposable
    {
        private readonly object fileLock = new object();
        private readonly string filePath;
        private readonly FileSystemWatcher fileSystemWatcher;

        public PublisherSettingsStore() : this(PublisherFilePaths.GetPublisherSettingsFilePath())
        {
        }

        public PublisherSettingsStore(string filePath)
        {
            this.filePath = filePath;
            string folder = Path.GetDirectoryName(filePath);
            Directory.CreateDirectory(folder);
            fileSystemWatcher = new FileSystemWatcher(folder, Path.GetFileName(filePath));
            fileSystemWatcher.Changed += OnFileChanged;
            fileSystemWatcher.Created += OnFileChanged;
            fileSystemWatcher.Deleted += OnFileChanged;
            fileSystemWatcher.Renamed += OnFileChanged;
            fileSystemWatcher.EnableRaisingEvents = true;
        }

        public event EventHandler<PublisherSetttingsEventArgs> Changed;

        public PublisherSettings Read()
        {
            lock (fileLock)
            {
                try
                {
                    return File.Exists(filePath)
                        ? JsonSerializer.Deserialize<PublisherSettings>(File.ReadAllText(filePath)) ?? new PublisherSettings()
                        : new PublisherSettings();
                }
                catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
                {
                    return new PublisherSettings();
                }
            }
        }

        public void Save(Func<PublisherSettings, bool> update)
        {
            lock (fileLock)
            {
                PublisherSettings settings = Read();
                if (!update(settings))
                {
                    return;
                }

                File.WriteAllText(filePath, JsonSerializer.Serialize(settings));
            }
        }

        public void Dispose()
        {
            fileSystemWatcher.Dispose();
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            Changed?.Invoke(this, new PublisherSetttingsEventArgs(Read()));
        }
    }
}
