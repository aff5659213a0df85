/*
 * Keeps cloud file records in an in-memory dictionary keyed by FileKey, with add, lookup, remove
 * and listing operations. Loading and saving are handed off: the manager passes itself to a loader
 * or saver object.
 */
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.Cloud.DataStorage {
    internal class CloudFilesManager {
        private Dictionary<FileSystemInteractions.XmlSerialization.FileKey, XmlSerialization.CloudFileData> _data;

        internal CloudFilesManager() {
            _data = new Dictionary<FileSystemInteractions.XmlSerialization.FileKey, XmlSerialization.CloudFileData>();
        }

        internal void Add(FileSystemInteractions.XmlSerialization.FileKey key, XmlSerialization.CloudFileData fileData) {
            // The record is stored under its own FileKey. Dictionary.Add throws ArgumentException
            // if that key is already present, so callers should check Contains first.
            _data.Add(fileData.FileKey, fileData);
        }

        internal bool TryGetCloudFileData(FileSystemInteractions.XmlSerialization.FileKey key, out XmlSerialization.CloudFileData fileData) {
            return _data.TryGetValue(key, out fileData);
        }

        internal void Remove(FileSystemInteractions.XmlSerialization.FileKey key) {
            _data.Remove(key);
        }

        internal IEnumerable<XmlSerialization.CloudFileData> GetCloudFiles() {
            // Copies the values into a new list, so callers can iterate while entries are added or
            // removed.
            return _data.Values.ToList();
        }

        internal bool Contains(FileSystemInteractions.XmlSerialization.FileKey key) {
            return _data.ContainsKey(key);
        }

        internal void Load(Loading.ICloudFilesLoader loader) {
            loader.Load(this);
        }

        internal void Save(Saving.CloudFilesSaver saver) {
            saver.Save(this);
        }
    }
}
