/*
 * Async callback that saves a file to a drive root for an account, returns a string and can be
 * cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.DialogServices.Parameters
{
    public delegate Task<string> SaveFileInDriveRootCallback(string account, string filePath, string newFileName, string saveAsType, CancellationToken cancellationToken);
}
