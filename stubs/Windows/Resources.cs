// Stand-in for the Windows Runtime's package resources (Windows.ApplicationModel.Resources.Core) and the reading of a
// storage file (Windows.Storage.FileIO, StorageFile.OpenReadAsync): the operating system's resource index of a package
// is not rebuilt. This process runs as an unpackaged app, so its main resource map holds no resource, as on Windows
// for a process without package identity; a storage file is read from its path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using global::Windows.Foundation;
using global::Windows.Storage;
using global::Windows.Storage.Streams;

namespace Windows.ApplicationModel.Resources.Core
{
    public sealed class ResourceManager
    {
        private ResourceManager()
        {
        }

        public static ResourceManager Current { get; } = new ResourceManager();

        public ResourceMap MainResourceMap { get; } = new ResourceMap();
    }

    /// <summary>The named resources of a package, by their key.</summary>
    public sealed class ResourceMap : IReadOnlyDictionary<string, NamedResource>
    {
        private readonly Dictionary<string, NamedResource> resources = new Dictionary<string, NamedResource>();

        internal ResourceMap()
        {
        }

        public NamedResource this[string key] => resources[key];

        public IEnumerable<string> Keys => resources.Keys;

        public IEnumerable<NamedResource> Values => resources.Values;

        public int Count => resources.Count;

        public bool ContainsKey(string key) => resources.ContainsKey(key);

        public bool TryGetValue(string key, out NamedResource value) => resources.TryGetValue(key, out value);

        public IEnumerator<KeyValuePair<string, NamedResource>> GetEnumerator() => resources.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class NamedResource
    {
        private NamedResource()
        {
        }

        public ResourceCandidate Resolve(ResourceContext resourceContext) => null;
    }

    public sealed class ResourceCandidate
    {
        private ResourceCandidate()
        {
        }

        public bool IsMatch { get; }

        public bool IsMatchAsDefault { get; }

        public IAsyncOperation<StorageFile> GetValueAsFileAsync() => throw new FileNotFoundException("The process has no package resources.");
    }

    public sealed class ResourceContext
    {
        private ResourceContext()
        {
        }

        public IReadOnlyList<string> Languages { get; set; }

        public static ResourceContext GetForViewIndependentUse() => new ResourceContext();
    }
}

namespace Windows.Storage.Streams
{
    public interface IRandomAccessStreamWithContentType : IInputStream
    {
    }
}

namespace Windows.Storage
{
    public static class FileIO
    {
        public static IAsyncOperation<string> ReadTextAsync(StorageFile file) =>
            new TaskAsyncOperation<string>(Task.Run(() => File.ReadAllText(file.Path)));
    }
}
