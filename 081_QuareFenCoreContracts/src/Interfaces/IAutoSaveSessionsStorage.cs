/*
 * Contract for keeping auto-save sessions, each a relative path with a checksum; GetSession
 * returns a nullable AutoSaveSession.
 */
using QuareFen.Core.Contracts.Data;

namespace QuareFen.Core.Contracts.Interfaces;

public interface IAutoSaveSessionsStorage
{
    void AddOrUpdateSession(string relativePath, string checksum);
    AutoSaveSession? GetSession(string relativePath);
    void RemoveSession(string relativePath);
    void RemoveSession(string relativePath, string checksum);
    void CleanInvalidAutoSessions(string rootPath);
}
