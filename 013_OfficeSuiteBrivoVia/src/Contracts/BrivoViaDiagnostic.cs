/*
 * Writes an optional diagnostic log of form-encoded API calls as replayable curl commands, to the
 * file named in BRIVOVIA_LOG_FILE. LogRequestResponseAsCurl builds the entry on the caller's
 * thread and then appends it on the thread pool. A named global mutex serializes appends from
 * every thread and process that shares the log.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Specialized;
using System.Text;

namespace OfficeSuite.BrivoVia.Contracts;

internal static class BrivoViaDiagnostic
{
    /// <summary>
    /// Diagnostics are on only when BRIVOVIA_LOG_FILE names a non-empty path.
    /// </summary>
    internal static bool IsEnabled => !string.IsNullOrEmpty(LogFilePath);

    private static readonly string? LogFilePath = Environment.GetEnvironmentVariable("BRIVOVIA_LOG_FILE");
    /// <summary>
    /// This field must stay below LogFilePath, because static initializers run in textual order and
    /// IsEnabled reads LogFilePath. It is null when logging is off.
    /// </summary>
    private static readonly Mutex? LogFileMutex = IsEnabled ? new(false, @"Global\BrivoViaRequestLog-3f2a6e1c-9b74-4d8e-bc55-1f0a9d7e62b4") : null;

    public static void LogRequestResponseAsCurl(string apiUrl, NameValueCollection uploadData, string response)
    {
        if (!IsEnabled) return;

        string body = BuildFormBody(uploadData);
        string logEntry = BuildLogEntry(apiUrl, uploadData, body, response);
        // The caller does not wait for the file write.
        _ = Task.Run(() => AppendLogEntry(logEntry));
    }

    private static string BuildFormBody(NameValueCollection uploadData)
    {
        StringBuilder body = new StringBuilder();
        // Keys and values are escaped, and a null value becomes empty; for example, path=fc and
        // command=start give "path=fc&command=start".
        foreach (string key in uploadData)
        {
            if (body.Length > 0)
                body.Append('&');

            body.Append(Uri.EscapeDataString(key))
                .Append('=')
                .Append(Uri.EscapeDataString(uploadData[key] ?? String.Empty));
        }

        return body.ToString();
    }

    private static string BuildLogEntry(string apiUrl, NameValueCollection uploadData, string body, string response)
    {
        return $"=== {DateTime.Now:O}  {uploadData["path"]}/{uploadData["command"]} ===\n" +
               $"curl -X POST \"{apiUrl}\" -H \"Content-Type: application/x-www-form-urlencoded\" --data \"{body}\"\n\n" +
               $"RESPONSE:\n{response}\n\n";
    }

    private static void AppendLogEntry(string entry)
    {
        bool mutexAcquired = false;
        try
        {
            try
            {
                mutexAcquired = LogFileMutex!.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // An abandoned mutex still passes ownership to this thread, so the write goes
                // ahead and the release below is still needed.
                mutexAcquired = true;
            }

            // Any failure while waiting or writing is swallowed by the empty catch, so it does not
            // fault the background task.
            File.AppendAllText(LogFilePath!, entry);
        }
        catch
        {
        }
        finally
        {
            if (mutexAcquired)
            {
                LogFileMutex!.ReleaseMutex();
            }
        }
    }
}
