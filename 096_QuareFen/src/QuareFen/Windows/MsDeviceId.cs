/*
 * Produces an identifier for this device and user, and keeps it for the life of the process.
 * ReadDeviceId tries four sources in order: a string value in the registry, then an AES-encrypted
 * hidden file under the user profile, then generating a new ID and writing it to that file, and
 * finally generating one and writing it to the registry. The nested DeviceIdService holds the
 * lazily built file path and every storage, encryption and generation step. GetDeviceId and
 * GetHashedDeviceId share one lazily computed value, so the chain runs once per process, and an
 * exception it throws is cached and rethrown.
 */
using QuareFen.Hash;
using QuareFen.Logging;
using Microsoft.Win32;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Windows.Security.Cryptography;

namespace QuareFen.Windows
{
    public static class MsDeviceId
    {
        /// <summary>
        /// ReadDeviceId creates a new instance on each call, so the cached file path lasts only for
        /// that call.
        /// </summary>
        private class DeviceIdService
        {
            /// <summary>
            /// This is the full key path including the hive, which is the form Registry.GetValue
            /// and Registry.SetValue take; the value name under it is "did".
            /// </summary>
            private const string LegacyRegistryKeyName = @"HKEY_CURRENT_USER\SOFTWARE\QuareFen";
            private const string DeviceIdFileName = "device-id";

            /// <summary>
            /// These arrays are the AES key and IV for Encrypt and Decrypt. Aes accepts only 16, 24
            /// or 32 key bytes and a 16-byte IV, so changing the UTF-8 length of either string
            /// makes both methods throw. Changing the bytes makes existing files undecryptable,
            /// which leads TryReadStoredDeviceId to delete them.
            /// </summary>
            private static readonly byte[] AesKey = Encoding.UTF8.GetBytes("PLACEHOLDER_KEY_");
            private static readonly byte[] AesIV = Encoding.UTF8.GetBytes("PLACEHOLDER_IV__");

            private string quarefenDeviceIdFilePath;
            /// <summary>
            /// Built on first access as &lt;user profile&gt;\.quarefen\device-id and reused after
            /// that.
            /// </summary>
            private string QuareFenDeviceIdFilePath
            {
                get
                {
                    if (quarefenDeviceIdFilePath == null)
                    {
                        var quarefenFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".quarefen");
                        quarefenDeviceIdFilePath = Path.Combine(quarefenFolderPath, DeviceIdFileName);
                    }

                    return quarefenDeviceIdFilePath;
                }
            }

            /// <summary>
            /// Returns false when the key or value is missing (GetValue then yields the null
            /// default), when the value is not a string, or when the read throws, which is only
            /// logged.
            /// </summary>
            public bool TryReadStoredDeviceIdLegacy(out string deviceId)
            {
                deviceId = null;
                var foundDeviceId = false;

                try
                {
                    var retrievedDeviceId = Registry.GetValue(LegacyRegistryKeyName, "did", null);
                    if (retrievedDeviceId != null && retrievedDeviceId is string)
                    {
                        Log.WriteDebug(nameof(MsDeviceId), "Legacy DeviceID was found.");
                        foundDeviceId = true;
                        deviceId = (string)retrievedDeviceId;
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteError(nameof(MsDeviceId), $"Un error has occured while reading DeviceID from Registry: {ex}");
                }

                return foundDeviceId;
            }

            /// <summary>
            /// Returns true only when the file exists and decrypts to a string. A missing file, I/O
            /// or access errors that outlast every retry, and an undecryptable file all give false.
            /// </summary>
            public bool TryReadStoredDeviceId(out string deviceId)
            {
                string storedDeviceId = null;

                try {
                    // The whole read is retried on UnauthorizedAccessException and IOException,
                    // for example while another process holds the file. If every attempt fails,
                    // the wrapper returns false and storedDeviceId stays null.
                    TryExecuteWithRetriesOnUnauthorizedAndIOException(() =>
                    {
                        if (File.Exists(QuareFenDeviceIdFilePath))
                        {
                            byte[] encryptedDeviceId;

                            using (FileStream fs = new FileStream(QuareFenDeviceIdFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                // Read may return fewer bytes than asked for, so the loop keeps
                                // reading into the remaining space until Read returns 0.
                                encryptedDeviceId = new byte[fs.Length];

                                int bytesRead;
                                int bytesReadTotal = 0;

                                while ((bytesRead = fs.Read(encryptedDeviceId, bytesReadTotal, encryptedDeviceId.Length - bytesReadTotal)) > 0)
                                {
                                    bytesReadTotal += bytesRead;
                                }
                            }

                            try
                            {
                                storedDeviceId = Decrypt(encryptedDeviceId);
                            }
                            catch (CryptographicException ex)
                            {
                                Log.WriteError(nameof(DeviceIdService), $"An error occurred while decrypting DeviceId: {ex}");
                                // An unreadable file is deleted so that the generate-and-store
                                // step can write a fresh one. The old ID is lost, not recovered.
                                TryExecuteWithRetriesOnUnauthorizedAndIOException(() => File.Delete(QuareFenDeviceIdFilePath));
                            }
                        }
                    });
                } catch (Exception ex)
                {
                    Log.WriteError(nameof(DeviceIdService), $"An error occurred while reading the Device ID from the file: {ex}");
                }

                deviceId = storedDeviceId;

                return deviceId != null;
            }

            /// <summary>
            /// This is the last fallback and it has no catch, so a registry failure propagates out
            /// of ReadDeviceId and into the cached Lazy.
            /// </summary>
            public string GenerateAndStoreDeviceIdLegacy()
            {
                string generatedDeviceId = GenerateNewDeviceId();

                Registry.SetValue(
                        LegacyRegistryKeyName,
                        "did",
                        generatedDeviceId);

                return generatedDeviceId;
            }

            /// <summary>
            /// A candidate is generated first. Inside the retry wrapper the file is read again, and
            /// the candidate is written only if no readable ID is found, so an ID stored in the
            /// meantime is returned instead. An IOException while writing repeats the whole
            /// read-then-write step. Returns false when the attempts run out or another exception
            /// is thrown.
            /// </summary>
            public bool TryGenerateAndStoreNewDeviceId(out string deviceId)
            {
                deviceId = null;
                string generatedDeviceId = GenerateNewDeviceId();
                string deviceIdReadOrCreated = null;
                try
                {
                    TryExecuteWithRetriesOnUnauthorizedAndIOException(() =>
                    {
                        if (!TryReadStoredDeviceId(out deviceIdReadOrCreated))
                        {
                            StoreDeviceIdInFile(generatedDeviceId);
                            deviceIdReadOrCreated = generatedDeviceId;
                        }
                    });

                }
                catch(Exception ex)
                {
                    Log.WriteError(nameof(DeviceIdService), $"Failed when trying to store newly generated DeviceId: {ex}");
                }

                deviceId = deviceIdReadOrCreated;

                return deviceId != null;
            }

            /// <summary>
            /// Generates a new Device ID.
            /// </summary>
            /// <returns>
            /// DeviceId in the format: {systemId}-{authId}
            /// - systemId: generated from the WinRT API; otherwise, it will be generated using a newly generated Guid.
            /// - authId: a SHA256 hash of the authenticated user ({userDomain}\{userName}).
            /// </returns>
            private string GenerateNewDeviceId()
            {
                var authenticatedUserIdentifier = Environment.UserDomainName + "\\" + Environment.UserName;

                string systemId = null;
                try
                {
                    // The probe skips the call on Windows versions that lack the API. Any
                    // exception there also falls through to the Guid.
                    if (global::Windows.Foundation.Metadata.ApiInformation.IsMethodPresent("Windows.System.Profile.SystemIdentification", "GetSystemIdForPublisher"))
                    {
                        // EncodeToHexString gives two hex characters for each byte of the system
                        // ID buffer.
                        systemId = CryptographicBuffer.EncodeToHexString(global::Windows.System.Profile.SystemIdentification.GetSystemIdForPublisher().Id);
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteError(nameof(DeviceIdService), $"An error occurred while trying to generate systemId using WinRT API: {ex}");
                }

                if (systemId == null)
                {
                    // A random Guid in hyphenated 36-character form. Unlike the system ID, it
                    // differs on every generation.
                    systemId = Guid.NewGuid().ToString();
                }
                // For example, systemId "ab12" gives "ab12-" followed by the 64-character user
                // hash. A Guid systemId contains hyphens of its own, so the user part is the last
                // 64 characters, not the text after the first hyphen.
                return FormatDeviceIdString(systemId, ComputeSha256Hash(authenticatedUserIdentifier));
            }

            /// <summary>
            /// Runs the action up to 10 times and sleeps 150 ms after each
            /// UnauthorizedAccessException or IOException, which is at most about 1.5 s of waiting.
            /// Returns true on the first success and false when the attempts run out. Other
            /// exceptions propagate at once. retrySeconds counts attempts.
            /// </summary>
            private bool TryExecuteWithRetriesOnUnauthorizedAndIOException(Action action)
            {
                var retrySeconds = 0;

                while (retrySeconds < 10)
                {
                    try
                    {
                        action();
                        return true;
                    }
                    catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
                    {
                        // Wait
                        System.Threading.Thread.Sleep(150);
                        retrySeconds++;
                    }
                }

                return false;
            }

            /// <summary>
            /// UTF-8 text is written through a CryptoStream. Disposing the writer and the stream
            /// flushes the final padded block, which is why ToArray is called only after the inner
            /// using block ends.
            /// </summary>
            private byte[] Encrypt(string value)
            {
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = AesKey;
                    aesAlg.IV = AesIV;

                    ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt, Encoding.UTF8))
                        {
                            swEncrypt.Write(value);
                        }
                        return msEncrypt.ToArray();
                    }
                }
            }

            /// <summary>
            /// Mirrors Encrypt with the same key and IV. Corrupt or truncated data throws
            /// CryptographicException, which TryReadStoredDeviceId handles by deleting the file.
            /// </summary>
            private string Decrypt(byte[] encryptedData)
            {
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = AesKey;
                    aesAlg.IV = AesIV;

                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    using (MemoryStream msDecrypt = new MemoryStream(encryptedData))
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt, Encoding.UTF8))
                    {
                        return srDecrypt.ReadToEnd();
                    }
                }
            }

            /// <summary>
            /// The .quarefen folder is created and marked hidden only when it does not exist yet.
            /// The file is written whole, replacing any earlier content, and is then marked hidden
            /// too.
            /// </summary>
            private void StoreDeviceIdInFile(string deviceId)
            {
                var quarefenFolderPath = Path.GetDirectoryName(QuareFenDeviceIdFilePath);
                if (!Directory.Exists(quarefenFolderPath))
                {
                    Directory.CreateDirectory(quarefenFolderPath);
                    File.SetAttributes(quarefenFolderPath, File.GetAttributes(quarefenFolderPath) | FileAttributes.Hidden);
                }

                byte[] encryptedData = Encrypt(deviceId);

                File.WriteAllBytes(QuareFenDeviceIdFilePath, encryptedData);

                FileAttributes attributes = File.GetAttributes(QuareFenDeviceIdFilePath);
                attributes |= FileAttributes.Hidden;
                File.SetAttributes(QuareFenDeviceIdFilePath, attributes);
            }

            /// <summary>
            /// Each byte is formatted as two lowercase hex digits, so the 32 hash bytes give a
            /// 64-character string.
            /// </summary>
            private string ComputeSha256Hash(string rawData)
            {
                using (SHA256 sha256Hash = SHA256.Create())
                {
                    byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                    StringBuilder builder = new StringBuilder();
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        builder.Append(bytes[i].ToString("x2"));
                    }
                    return builder.ToString();
                }
            }

            private string FormatDeviceIdString(string systemId, string userId)
            {
                return $"{systemId}-{userId}";
            }
        }

        /// <summary>
        /// ExecutionAndPublication lets only one thread run ReadDeviceId. The result is cached for
        /// the process, and so is an exception.
        /// </summary>
        private static Lazy<string> deviceIdLazy = new Lazy<string>(() => ReadDeviceId(), LazyThreadSafetyMode.ExecutionAndPublication);

        public static string GetDeviceId()
        {
            return deviceIdLazy.Value;
        }

        /// <summary>
        /// The cached ID is hashed with MD5 through the ComputeAsUUID extension, which decides the
        /// output format.
        /// </summary>
        public static string GetHashedDeviceId()
        {
            string deviceId = GetDeviceId();

            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeAsUUID(deviceId);
            }
        }

        /// <summary>
        /// The order matters. An ID already in the registry keeps being used over the file. The
        /// file is read, then created, and the registry is written only when file storage fails.
        /// Each direct call builds a new service and touches storage, whereas GetDeviceId uses the
        /// cached value.
        /// </summary>
        public static string ReadDeviceId()
        {
            var deviceIdService = new DeviceIdService();

            if (deviceIdService.TryReadStoredDeviceIdLegacy(out string deviceId))
            {
                return deviceId;
            }

            if (deviceIdService.TryReadStoredDeviceId(out deviceId))
            {
                return deviceId;
            }

            if (deviceIdService.TryGenerateAndStoreNewDeviceId(out deviceId))
            {
                return deviceId;
            }

            return deviceIdService.GenerateAndStoreDeviceIdLegacy();
        }
    }
}
