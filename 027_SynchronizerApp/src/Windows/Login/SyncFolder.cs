using System;

namespace SynchronizerApp.Windows.Login
{
    public class SyncFolder : ISyncFolder
    {
        private string root;

        public string FolderName => "TelreZo";

        public string GetFullPath()
        {
            return System.IO.Path.Combine(GetRoot(), FolderName);
        }

        public string GetRoot()
        {
            // Resolved lazily to the user profile unless SetRoot ran first; the full path is then
            // profile\TelreZo.
            if (root == null)
            {
                root = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            }

            return root;
        }

        public void SetRoot(string newRoot)
        {
            // Null is rejected and leaves the current root unchanged.
            root = newRoot ?? throw new ArgumentNullException(nameof(newRoot));
        }
    }
}
