/*
 * Holds the current SyncUser in one settable property and does no loading or saving itself.
 */
using System.Security.Cryptography;
using Synchronizer.Core.Synchronization;

namespace SynchronizerApp.Windows.Login
{
    public class SyncUserStore
    {
        public SyncUser SyncUser { get; set; }
    }
}
