using System;
using System.Collections.Generic;
using System.Diagnostics;
using MiraLor.FileSystemInteractions.NewFileNameFormatters;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor
{
    /// <summary>
    /// The list of the files that the document programs have open, with their temporary folders and
    /// states, from which unsaved work is recovered after a crash.
    /// </summary>
    public interface IRecoveryFilesManager
    {
        event EventHandler<EventArguments.FileKeyRemovedEventArgs> FileKeyRemoved;

        void Clear();

        void Add(FileKey key, FileState state);

        void Remove(FileKey key);

        void RemoveIfNotUsed(FileKey key);

        bool Contains(FileKey key);

        void ReplaceKey(FileKey oldKey, FileKey newKey);

        void ChangeState(FileKey key, FileState newState);

        FileState? GetState(FileKey key);

        void SetRealContentType(FileKey key, string type);

        string GetRealContentType(FileKey key);

        bool HasFilesForRecovery();

        void ClearOpenedUnModifiedFiles();

        string GetTempDirectory(FileKey key);

        int GetProcessId(FileKey key);

        /// <summary>The file that another process of this program holds open, or null.</summary>
        FileKey GetFileKeyByProcessId(int processId);

        IEnumerable<(FileKey FileKey, Process Process)> GetLatestOpenedFileVersionProcesses(string account, string key);

        bool CanSaveAs(FileKey key);

        void OpenOrRecover(FileKey key);

        NewFileKey CreateAndAddNewFileKey(string fileNameFormat);

        NewFileKey CreateAndAddNewFileKey(IFileNameFormatter formatter);

        void SwapTempFolder(FileKey from, FileKey to);

        LocalFileKey GetLocalKeyByPath(string path);

        void SetMappedFile(LocalFileKey key, MappedFile mappedFile);
    }
}
