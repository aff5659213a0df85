/*
 * Keeps a map from each FileKey to its downloaded local path and its cloud file name and path. It
 * supports lookup, removal and clearing by key, and can replace a key with or without a new name
 * and path. It also generates a new file name for a given extension.
 */
#nullable enable
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor.Cloud.DataStorage
{
    public interface ICloudDataManager
    {
        void Add(FileKey key, string downloadedFilePath, string cloudFileName, string cloudFilePath);
        void Clear();
        bool ContainKey(FileKey key);
        string GenerateFileName(string withExtension);
        string GetCloudFileName(FileKey key);
        string GetCloudFilePath(FileKey key);
        string GetDownloadedFilePath(FileKey key);
        void Remove(FileKey key);
        void RemoveAndAdd(FileKey key, string downloadedFilePath, string cloudFileName, string cloudFilePath);
        void ReplaceKey(FileKey oldKey, FileKey newKey);
        void ReplaceKey(FileKey oldKey, FileKey newKey, string newFileName, string newFilePath);
    }
}
