/*
 * Works out the local sync folder path. The root is read lazily from the user profile directory
 * unless SetRoot replaced it, and the full path is that root joined with a fixed folder name.
 */
using System;
using System.IO;

namespace SynchronizerApp.Login
{
    public class SyncFolder : ISyncFolder
    {
        /// <summary>
        /// Null until the first GetRoot or SetRoot call; after that it is never null again.
        /// </summary>
        private string? root;

        public string FolderName => "TelreZo";

        public string GetFullPath()
        {
            return Path.Combine(GetRoot(), FolderName);
        }

        public string GetRoot()
        {
            // The user profile is only read the first time, so an earlier SetRoot wins and is
            // never overwritten.
            if (root == null)
            {
                root = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            }
            return root;
        }

        public void SetRoot(string newRoot)
        {
            // Rejects null so that GetRoot cannot fall back to the profile directory after an
            // explicit override.
            root = newRoot ?? throw new ArgumentNullException(nameof(newRoot));
        }
    }
}
