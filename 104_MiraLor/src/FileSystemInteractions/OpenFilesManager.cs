/*
 * Tracks open files in a dictionary keyed by FileKey, with one OpenFile per key. Entries arrive
 * through Add or in bulk via Load from an IOpenFilesLoader, and Save hands the whole manager to an
 * IOpenFilesSaver, which can read the entries back through the getters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MiraLor.FileSystemInteractions.Loading;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.FileSystemInteractions.Saving;

namespace MiraLor.FileSystemInteractions
{
    public class OpenFilesManager
    {
        Dictionary<FileKey, OpenFile> _openFiles = null;

        public OpenFilesManager()
        {
            _openFiles = new Dictionary<FileKey, OpenFile>();
        }

        /// <summary>
        /// A duplicate key throws ArgumentException rather than overwriting, so the first entry
        /// registered for a key is kept.
        /// </summary>
        public void Add(FileKey key, OpenFile openFile)
        {
            if (_openFiles.ContainsKey(key))
            {
                throw new ArgumentException("Key already existed!");
            }

            _openFiles.Add(key, openFile);
        }

        public OpenFile Find(FileKey key)
        {
            OpenFile result = null;

            _openFiles.TryGetValue(key, out result);

            return result;
        }

        public void Remove(FileKey key)
        {
            _openFiles.Remove(key);
        }

        /// <summary>
        /// ToList copies the values, so the returned list stays valid if entries are added or
        /// removed later.
        /// </summary>
        public IEnumerable<OpenFile> GetOpenFiles()
        {
            return _openFiles.Values.ToList();
        }

        /// <summary>
        /// This returns the live dictionary, so adding or removing entries while enumerating the
        /// result throws.
        /// </summary>
        public IEnumerable<KeyValuePair<FileKey, OpenFile>> GetAll()
        {
            return _openFiles.AsEnumerable();
        }

        public IEnumerable<FileKey> GetKeys() 
        {
            return _openFiles.Keys;
        }

        /// <summary>
        /// Loaded entries whose key is already registered are skipped, leaving the existing entry
        /// in place.
        /// </summary>
        public void Load(IOpenFilesLoader loader)
        {
            IEnumerable<OpenFile> openFiles = loader.Load();

            foreach (OpenFile openFile in openFiles)
            {
                try
                {
                    Add(openFile.FileKey, openFile);
                }
                catch (ArgumentException)
                {
                    // File already added //
                }
            }
        }

        public void Save(IOpenFilesSaver saver)
        {
            saver.Save(this);
        }
    }
}
