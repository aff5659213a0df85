/*
 * Keeps one account's sign-on record (account id, token, login kind) in a JSON file, encrypting
 * the token with StringCipher before writing and decrypting it after reading. Save, UpdateToken
 * and Clear rewrite the file by truncating the stream and then serializing, while Read
 * deserializes and returns null when data is missing or any error occurs. A FileSystemWatcher on
 * that one file feeds FileChanged, which starts a delayed async notification, and
 * refreshFromFilePending folds a burst of file events into one Changed event per delay window.
 * Failures in public operations are logged and sent to telemetry instead of thrown.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.SingleSign;
using QuareFen.Telemetry;
using MiraLor.Utils;
using Newtonsoft.Json;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.SingleSign
{
    public class SingleSignStore : IDisposable
    {
        /// <summary>
        /// Save, UpdateToken and Read all pass this same constant to StringCipher, so they share
        /// one key.
        /// </summary>
        private const string Password = "<encryption-password>";

        private readonly ILogger logger;
        private readonly ITelemetry telemetry;
        private readonly string filePath;
        private readonly FileSystemWatcher fileSystemWatcher;

        private bool disposed;
        /// <summary>
        /// 0 when no notification is waiting and 1 while a delayed one is pending; it is only
        /// touched through Interlocked, so concurrent watcher callbacks agree on its value.
        /// </summary>
        private int refreshFromFilePending;

        public SingleSignStore(string filePath, ILogger logger, ITelemetry telemetry)
        {
            Guard.ThrowExceptionIfNull(logger, nameof(logger));
            Guard.ThrowExceptionIfNullOrEmpty(filePath, nameof(filePath));
            this.logger = logger;
            this.telemetry = telemetry;
            this.filePath = filePath;

            string directory = Path.GetDirectoryName(filePath);
            string fileName = Path.GetFileName(filePath);
            // The filter is the file name, so only events on this one file in its directory are
            // raised.
            fileSystemWatcher = new FileSystemWatcher(directory, fileName);

            // All four event kinds go to the same handler, so deleting or renaming the file is
            // reported as a change too.
            fileSystemWatcher.Changed += FileChanged;
            fileSystemWatcher.Deleted += FileChanged;
            fileSystemWatcher.Renamed += FileChanged;
            fileSystemWatcher.Created += FileChanged;

            fileSystemWatcher.EnableRaisingEvents = true;
        }

        public event EventHandler Changed;

        public SingleSignInfo Read()
        {
            try
            {
                SingleSignInfo result = ReadCore();
                // A record without a token or account id counts as no stored sign-on, not as an
                // error.
                if (result == null || string.IsNullOrEmpty(result.Token) || string.IsNullOrEmpty(result.AccountId))
                {
                    return null;
                }

                // The file holds the encrypted token, so callers get back the plain token they
                // gave to Save.
                string decryptedToken = StringCipher.Decrypt(result.Token, Password);
                return CreateSingleSignInfo(result.AccountId, decryptedToken, result.LoginType);
            }
            catch (Exception e)
            {
                logger.LogError($"Failed reading single sign info with exception:{Environment.NewLine}{e}");
                telemetry.SendException("Failed reading single sign", e);
                return null;
            }
        }

        /// <summary>
        /// Replaces the whole file with a new record; errors are only logged, so callers cannot
        /// tell whether it was written.
        /// </summary>
        public void Save(string accountId, string token, LoginKind loginType)
        {
            try
            {
                string encryptedToken = StringCipher.Encrypt(token, Password);
                SingleSignInfo singleSignInfo = CreateSingleSignInfo(accountId, encryptedToken, loginType);
                WriteCore(singleSignInfo);
            }
            catch (Exception ex)
            {
                logger.LogError($"Failed saving Single Sign On info with ex: {ex}");
                telemetry.SendException(ex);
            }
        }

        public void UpdateToken(string token, string accountId, LoginKind loginType)
        {
            try
            {
                string encryptedToken = StringCipher.Encrypt(token, Password);
                // One read/write stream is used, so reading the old record and writing the new one
                // happen on the same handle.
                JsonSerializer serializer = GetJsonSerializer();
                using Stream fileStream = StreamHelper.WaitForReadWriteStream(filePath);
                using StreamReader sr = new(fileStream);
                using JsonTextReader reader = new(sr);
                SingleSignInfo ssInfo = serializer.Deserialize<SingleSignInfo>(reader);
                // Writes only when the file has no account or the same account; for example, a
                // file holding account A stays unchanged when the call is for account B.
                if (ssInfo?.AccountId == null || ssInfo.AccountId == accountId)
                {
                    using StreamWriter sw = new(fileStream);
                    using JsonTextWriter writer = new(sw);
                    // The stored login kind wins; the passed one is used only when the file held
                    // no record.
                    SingleSignInfo singleSignInfo = CreateSingleSignInfo(accountId, encryptedToken, ssInfo?.LoginType ?? loginType);

                    // Runs after the old record was read, resetting the position to the start and
                    // the length to zero so the new JSON is not appended after the old text.
                    ClearContent(fileStream);
                    serializer.Serialize(writer, singleSignInfo);
                }
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to update SingleSignOn token", ex);
                telemetry.SendException(ex);
            }
        }

        public void Clear()
        {
            try
            {
                // Leaves a zero-length file, which ReadCore deserializes to null without raising
                // the telemetry message.
                using (Stream fileStream = StreamHelper.WaitForWriteStream(filePath))
                {
                    ClearContent(fileStream);
                }
            }
            catch (Exception ex)
            {
                logger.LogError($"Failed cleaning SIngleSign info with ex: {ex}");
                telemetry.SendException(ex);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here and do nothing.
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

        /// <summary>
        /// Use this method to raise the event.
        /// </summary>
        protected virtual void OnSingleSignInfoChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void FileChanged(object sender, FileSystemEventArgs e)
        {
            // The callback does not await; the notification runs as a separate task.
            OnJsonFileChangedAsync().Forget(logger);
        }

        private async Task OnJsonFileChangedAsync()
        {
            // We block the attemts to refresh from file, because will be only one refresh per second.
            if (Interlocked.CompareExchange(ref refreshFromFilePending, 1, 0) == 0)
            {
                // Random.Next excludes the upper bound, so the wait is 1000 to 1999 ms; file
                // events arriving in that window see the flag at 1 and are dropped.
                Random random = new Random();
                await Task.Delay(random.Next(1000, 2000)).ConfigureAwait(false);
                // The flag is cleared before Changed is raised, so a file event caused by a
                // handler starts a new window.
                Interlocked.Exchange(ref refreshFromFilePending, 0); // We remove the lock, so new refresh can be done.

                // Watcher events can still be pending when Dispose runs; this stops Changed from
                // firing afterwards.
                if (disposed)
                {
                    return;
                }

                OnSingleSignInfoChanged();
            }
        }

        private void WriteCore(SingleSignInfo singleSignInfo)
        {
            using (Stream fileStream = StreamHelper.WaitForWriteStream(filePath))
            using (StreamWriter sw = new StreamWriter(fileStream))
            using (JsonTextWriter writer = new JsonTextWriter(sw))
            {
                JsonSerializer serializer = GetJsonSerializer();
                // Truncating first keeps a shorter new record from leaving tail bytes of a longer
                // old one.
                ClearContent(fileStream);
                serializer.Serialize(writer, singleSignInfo);
            }
        }

        private SingleSignInfo ReadCore()
        {
            using (Stream fileStream = StreamHelper.WaitForReadStream(filePath))
            using (StreamReader sr = new StreamReader(fileStream))
            using (JsonTextReader reader = new JsonTextReader(sr))
            {
                SingleSignInfo result = GetJsonSerializer().Deserialize<SingleSignInfo>(reader);
                
                // A null result from a non-empty file means the content did not parse as a record;
                // it is reported, and Read still returns null.
                if (result == null && fileStream.Length != 0)
                {
                    telemetry.SendMessage("Single sign file is not empty but info cannot be loaded!", SeverityLevel.Error);
                }

                return result;
            }
        }

        private JsonSerializer GetJsonSerializer()
        {
            // A new serializer is built per call; indented formatting only affects how the file
            // text looks.
            return new JsonSerializer
            {
                Formatting = Formatting.Indented
            };
        }

        private void ClearContent(Stream fileStream)
        {
            // Empty streams are left alone; otherwise the position and length both go to zero
            // before writing.
            if (fileStream.Length > 0)
            {
                fileStream.Seek(0, SeekOrigin.Begin);
                fileStream.SetLength(0);
            }
        }

        /// <summary>
        /// Token is stored exactly as passed, so callers decide whether it is the encrypted or the
        /// plain form.
        /// </summary>
        private SingleSignInfo CreateSingleSignInfo(string accountId, string token, LoginKind loginKind)
        {
            return new SingleSignInfo
            {
                AccountId = accountId,
                Token = token,
                LoginType = loginKind
            };
        }
    }
}
