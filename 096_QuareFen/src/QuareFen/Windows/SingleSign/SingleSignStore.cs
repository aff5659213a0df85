/*
 * Keeps one sign-in record (account id, token, login kind) as JSON in a single file, encrypting
 * the token with StringCipher before writing and decrypting it on Read. Each operation opens the
 * file through a StreamHelper wait method and truncates it before any rewrite. Failures are logged
 * and sent to telemetry, never thrown to callers. A FileSystemWatcher filtered to the file's name
 * feeds a debounce that raises Changed once, 1 to 2 seconds after a burst of file events, whether
 * this instance or another process wrote the file.
 */
using System;
using System.IO;
using Quarefen.PublisherStorage.Settings;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using QuareFen.Windows.Security;
using OfficeSuite.BrivoVia.Data;
using System.Text.Json;
using MiraLor.Utils;
using StringCipher = QuareFen.Windows.Security.StringCipher;

namespace QuareFen.Windows.SingleSign;

public class SingleSignStore : IDisposable
{
    /// <summary>
    /// Token is encrypted to avoid storing the raw token. 
    /// Making sign in harder to do with a compromised token file.
    /// </summary>
    private const string Password = "REPLACE_WITH_TOKEN_PASSWORD";
    private readonly ILogger logger;
    private readonly ITelemetry telemetry;
    /// <summary>
    /// Full path of the JSON file; its folder and name also configure the watcher.
    /// </summary>
    private readonly string filePath;

    private readonly FileSystemWatcher fileSystemWatcher;

    private bool disposed;
    public event EventHandler? Changed;
    /// <summary>
    /// 0 when idle, 1 while a debounce delay is running; only changed through Interlocked.
    /// </summary>
    private int refreshFromFilePending;

    public SingleSignStore(string filePath, ILogger logger, ITelemetry telemetry)
    {
        ArgumentNullException.ThrowIfNull(logger);
        // The logger and path are checked, but telemetry is not, so a null telemetry only fails
        // later inside an error path.
        ArgumentException.ThrowIfNullOrEmpty(filePath);

        this.logger = logger;
        this.telemetry = telemetry;
        this.filePath = filePath;

        // A bare file name gives an empty folder, which FileSystemWatcher rejects with an
        // ArgumentException, so the path must include a directory that exists.
        string folder = Path.GetDirectoryName(filePath)!;
        string fileName = Path.GetFileName(filePath)!;

        fileSystemWatcher = new FileSystemWatcher(folder, fileName);
        fileSystemWatcher.Changed += FileChanged;
        fileSystemWatcher.Deleted += FileChanged;
        fileSystemWatcher.Renamed += FileChanged;
        fileSystemWatcher.Created += FileChanged;

        // Enabled only after all four handlers are attached, so no event is missed while wiring
        // up.
        fileSystemWatcher.EnableRaisingEvents = true;
    }

    /// <summary>
    /// Returns null for an empty or unparsable file, for a record missing its token or account id,
    /// and for any exception, including a failed decryption.
    /// </summary>
    public SingleSignInfo? Read()
    {
        try
        {
            var singleSignInfo = ReadCore();

            if (singleSignInfo == null ||
                string.IsNullOrEmpty(singleSignInfo.Token) ||
                string.IsNullOrEmpty(singleSignInfo.AccountId))
                return null;

            var token = StringCipher.Decrypt(singleSignInfo.Token, Password);
            return CreateSingleSignInfo(singleSignInfo.AccountId, token, singleSignInfo.LoginType);
        }
        catch (Exception ex)
        {
            logger.LogError($"Failed reading single sign info with exception:{Environment.NewLine}{ex}");
            telemetry.SendException("Failed reading single sign", ex);
            return null;
        }
    }

    /// <summary>
    /// Overwrites the whole file regardless of which account was stored before.
    /// </summary>
    public void Save(string accountId, string token, LoginKind loginType)
    {
        try
        {
            var encryptedToken = StringCipher.Encrypt(token, Password);
            var singleSignInfo = CreateSingleSignInfo(accountId, encryptedToken, loginType);
            WriteCore(singleSignInfo);
        }
        catch (Exception ex)
        {
            logger.LogError($"Failed saving Single Sign On info with ex: {ex}");
            telemetry.SendException(ex, false);
        }
    }

    /// <summary>
    /// Uses one read-write stream for both reading and rewriting. It rewrites only when no account
    /// is stored or the stored account matches. Example: stored account "a", UpdateToken(t, "b", k)
    /// leaves the file untouched; UpdateToken(t, "a", k) writes token t but keeps the stored login
    /// type, so k only applies when nothing was stored.
    /// </summary>
    public void UpdateToken(string token, string accountId, LoginKind loginType)
    {
        try
        {
            var encryptedToken = StringCipher.Encrypt(token, Password);
            using var fileStream = StreamHelper.WaitForReadWriteStream(filePath);

            var singleSignInfo = ReadOrNull(fileStream);
            if (singleSignInfo?.AccountId == null || singleSignInfo.AccountId == accountId)
            {
                var updatedSignInfo = CreateSingleSignInfo(accountId, encryptedToken, singleSignInfo?.LoginType ?? loginType);
                // Reading left the stream position at the end, and ClearContent rewinds and
                // truncates so the new JSON starts at byte 0.
                ClearContent(fileStream);
                JsonSerializer.Serialize(fileStream, updatedSignInfo, SingleSignJsonContext.Default.SingleSignInfo);
            }
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to update SingleSignOn token", ex);
            telemetry.SendException(ex, false);
        }
    }

    /// <summary>
    /// Truncates to zero length instead of deleting, so the watcher still sees the file and a later
    /// Read returns null.
    /// </summary>
    public void Clear()
    {
        try
        {
            using var fileStream = StreamHelper.WaitForWriteStream(filePath);
            ClearContent(fileStream);
        }
        catch (Exception ex)
        {
            logger.LogError($"Failed cleaning SIngleSign info with ex: {ex}");
            telemetry.SendException(ex, false);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            fileSystemWatcher.Dispose();
        }

        disposed = true;
    }

    protected virtual void OnSingleSignInfoChanged()
    {
        this.Changed?.Invoke(this, EventArgs.Empty);
    }

    private void FileChanged(object? sender, FileSystemEventArgs e)
    {
        OnJsonFileChangedAsync()
            .Forget(logger);
    }

    /// <summary>
    /// The first event moves the flag from 0 to 1 and starts the delay. Events arriving during the
    /// delay find 1 and are dropped. Example: three events within 500 ms produce a single Changed
    /// about 1000 to 1999 ms after the first.
    /// </summary>
    private async Task OnJsonFileChangedAsync()
    {
        if (Interlocked.CompareExchange(ref refreshFromFilePending, 1, 0) == 0)
        {
            //wait a bit so the service can notify us first. Also debounce many notifications
            await Task.Delay(new Random().Next(1000, 2000)).ConfigureAwait(false);

            // Reset before raising, so an event arriving while subscribers run starts a new cycle
            // instead of being lost.
            Interlocked.Exchange(ref refreshFromFilePending, 0);

            if (disposed)
            {
                return;
            }

            OnSingleSignInfoChanged();
        }
    }

    private void WriteCore(SingleSignInfo singleSignInfo)
    {
        using var fileStream = StreamHelper.WaitForWriteStream(filePath);
        ClearContent(fileStream);
        JsonSerializer.Serialize(fileStream, singleSignInfo, SingleSignJsonContext.Default.SingleSignInfo);
    }

    /// <summary>
    /// Length is captured before parsing so telemetry is sent only when a non-empty file fails to
    /// yield a record.
    /// </summary>
    private SingleSignInfo? ReadCore()
    {
        using var fileStream = StreamHelper.WaitForReadStream(filePath);
        bool isEmpty = fileStream.Length == 0;

        SingleSignInfo? singleSignInfo;
        try
        {
            singleSignInfo = ReadOrNull(fileStream);
        }
        catch (JsonException ex)
        {
            logger.LogError($"Failed parsing single sign info with exception:{Environment.NewLine}{ex}");
            singleSignInfo = null;
        }

        if (singleSignInfo == null && !isEmpty)
            telemetry.SendMessage("Single sign file is not empty but info cannot be loaded!", SeverityLevel.Error);

        return singleSignInfo;
    }

    /// <summary>
    /// Assumes the stream is positioned at the start, as a freshly opened stream is.
    /// </summary>
    private static SingleSignInfo? ReadOrNull(Stream fileStream)
    {
        if (fileStream.Length == 0)
            return null;

        return JsonSerializer.Deserialize(fileStream, SingleSignJsonContext.Default.SingleSignInfo);
    }

    /// <summary>
    /// Seeking to 0 before SetLength keeps the next write from landing past the old end.
    /// </summary>
    private void ClearContent(Stream fileStream)
    {
        if (fileStream.Length > 0)
        {
            fileStream.Seek(0, SeekOrigin.Begin);
            fileStream.SetLength(0);
        }
    }

    private SingleSignInfo CreateSingleSignInfo(string accountId, string token, LoginKind loginKind)
    {
        return new SingleSignInfo
        {
            AccountId = accountId,
            Token = token,
            LoginType = loginKind,
        };
    }
}
