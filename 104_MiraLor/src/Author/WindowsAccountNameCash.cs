/*
 * Finds the Windows account name once and hands the stored value to every later caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Logging;

namespace MiraLor.Author
{
	public static class WindowsAccountNameCash
	{

        static string cashedName;
        /// <summary>
        /// Has one slot, so concurrent callers queue up and only one lookup runs at a time.
        /// </summary>
        static SemaphoreSlim reentrancyGuard = new SemaphoreSlim(1);

        public async static Task<string> GetWindowsAccountName(CancellationToken token)
        {
            await reentrancyGuard.WaitAsync();

            try
            {
                if(string.IsNullOrWhiteSpace(cashedName))
                {
                    // The token reaches only Task.Run. It can cancel the lookup before it starts,
                    // but not the wait on the semaphore.
                    cashedName = await Task.Run(() =>
                    {
                        try
                        {
                            var up = System.DirectoryServices.AccountManagement.UserPrincipal.Current;
                            // A null display name or a failed directory lookup falls back to the
                            // plain user name. A whitespace result is looked up again on the next
                            // call.
                            return up.DisplayName ?? Environment.UserName;
                        
                        }
                        catch
                        {
                            Log.WriteDebug("Author", "Getting author name from directory service failed.");
                            return Environment.UserName;
                        }

                    }, token);
                }

                return cashedName;
            }
            finally
            {
                // Released in finally, so a failed or cancelled lookup does not block later
                // callers.
                reentrancyGuard.Release();
            }
        }
    }
}
