/*
 * Implements the auto-save session storage contract with no effect: every write, clean and remove
 * call returns at once, and GetSession answers null for any path, so callers see no stored
 * sessions.
 */
using QuareFen.Core.Contracts.Data;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.Storages
{
    public class AutoSaveSessionFallbackStorage : IAutoSaveSessionsStorage
    {
        public void AddOrUpdateSession(string relativePath, string checksum)
        {
        }

        public void CleanInvalidAutoSessions(string rootPath)
        {
        }

        public AutoSaveSession GetSession(string relativePath)
        {
            return null;
        }

        public void RemoveSession(string relativePath)
        {
        }

        public void RemoveSession(string relativePath, string checksum)
        {
        }
    }
}
