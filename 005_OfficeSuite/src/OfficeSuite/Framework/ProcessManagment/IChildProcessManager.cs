using System.Diagnostics;

namespace OfficeSuite.Framework.ProcessManagment
{
    /// <summary>
    /// Keeps the child processes that this process starts (the mail indexer that WordsFromHtmlExtractorService runs),
    /// so that they end with it. Written from the service's call; no part held it.
    /// </summary>
    public interface IChildProcessManager
    {
        void AddProcess(Process process);
    }
}
