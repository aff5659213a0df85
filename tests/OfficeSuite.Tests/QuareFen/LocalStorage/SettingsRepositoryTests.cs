using System;
using System.Collections.Generic;
using System.IO;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using Xunit;

namespace OfficeSuite.Tests.QuareFen.LocalStorage
{
    public class SettingsRepositoryTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-settings-" + Guid.NewGuid().ToString("N"));
        private readonly List<Exception> errors = new List<Exception>();

        public SettingsRepositoryTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private SettingsRepository Open(string name = "settings.db")
        {
            var repository = new SettingsRepository(Path.Combine(folder, name), true, null);
            repository.Error += (sender, e) => errors.Add(e.Exception);
            return repository;
        }

        [Fact]
        public void StoredValueIsReadBackFromTheFileByANewRepository()
        {
            using (var repository = Open())
            {
                repository.StoreValue(new Key("Zoom", "Viewer"), 125);
                repository.StoreValue(new Key("Theme", "Viewer"), "Dark");
            }

            using (var reopened = Open())
            {
                Assert.True(reopened.TryLoadValue(new Key("Zoom", "Viewer"), out int zoom));
                Assert.True(reopened.TryLoadValue(new Key("Theme", "Viewer"), out string theme));
                Assert.Equal(125, zoom);
                Assert.Equal("Dark", theme);
            }

            Assert.Empty(errors);
        }

        [Fact]
        public void OverwrittenValueKeepsOnlyTheLastOne()
        {
            using (var repository = Open())
            {
                repository.StoreValue(new Key("Zoom", "Viewer"), 100);
                repository.StoreValue(new Key("Zoom", "Viewer"), 150);
                Assert.True(repository.TryLoadValue(new Key("Zoom", "Viewer"), out int zoom));
                Assert.Equal(150, zoom);
            }

            Assert.Empty(errors);
        }

        [Fact]
        public void SameNameInAnotherCategoryIsAnotherValue()
        {
            using (var repository = Open())
            {
                repository.StoreValue(new Key("Zoom", "Viewer"), 100);

                Assert.False(repository.TryLoadValue(new Key("Zoom", "Editor"), out int zoom));
                Assert.Equal(0, zoom);
            }

            Assert.Empty(errors);
        }

        [Fact]
        public void SettingsPropertiesAreStoredAndLoadedWithTheirDefaults()
        {
            using (var repository = Open())
            {
                repository.LoadAndStore<ViewerSettings>(settings => settings.Zoom = 200, new ViewerSettings.Factory());
            }

            using (var reopened = Open())
            {
                var settings = reopened.Load(new ViewerSettings.Factory());
                Assert.Equal(200, settings.Zoom);
                Assert.Equal("Light", settings.Theme);
            }

            Assert.Empty(errors);
        }

        [Fact]
        public void RecentFilesOfOneAccountAreKeptApartFromAnother()
        {
            string file = Path.Combine(folder, "recent.db");
            using (var recent = new RecentFilesRepository(file, null))
            {
                recent.SaveLocalRecentData("anna", data => data.JsonData = "[\"a.docx\"]");
                recent.SaveCloudFavoriteData("anna", data => data.JsonData = "[\"b.xlsx\"]");
                recent.SaveLocalRecentData("ben", data => data.JsonData = "[\"c.pdf\"]");
            }

            using (var reopened = new RecentFilesRepository(file, null))
            {
                RecentData anna = reopened.GetAllData("anna");
                Assert.Equal("[\"a.docx\"]", anna.LocalRecents);
                Assert.Null(anna.CloudRecents);
                Assert.Equal("[\"b.xlsx\"]", anna.CloudFavorites);
                Assert.Equal("[\"c.pdf\"]", reopened.GetLocalRecentData("ben"));
            }
        }

        /// <summary>
        /// A settings class written the way the suite writes its own: keys by property name under one category.
        /// </summary>
        private sealed class ViewerSettings : global::QuareFen.Configuration.LocalStorageSettings.Settings, ISettings
        {
            private static readonly Dictionary<string, Key> keys = new Dictionary<string, Key>
            {
                { nameof(Zoom), new Key(nameof(Zoom), "Viewer") },
                { nameof(Theme), new Key(nameof(Theme), "Viewer") },
            };

            private static readonly Dictionary<string, object> defaults = new Dictionary<string, object>
            {
                { nameof(Zoom), 100 },
                { nameof(Theme), "Light" },
            };

            public int Zoom { get => GetProperty<int>(); set => SetProperty(value); }

            public string Theme { get => GetProperty<string>(); set => SetProperty(value); }

            protected override Key GetKey(string propertyName) => keys[propertyName];

            protected override IReadOnlyCollection<Key> GetKeys() => keys.Values;

            protected override T GetDefaultValue<T>(string key) => (T)defaults[key];

            public sealed class Factory : ISettingsFactory<ViewerSettings>
            {
                public ViewerSettings CreateSettings() => new ViewerSettings();
            }
        }
    }
}
