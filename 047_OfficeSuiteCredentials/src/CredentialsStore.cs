using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace OfficeSuite.Credentials
{
    /// <summary>
    /// Keeps each credential in the Windows credential manager as a generic credential whose
    /// target name is the credentialId; the password is its secret, stored as UTF-16.
    /// </summary>
    public class CredentialsStore : ICredentialsStore
    {
        private const int CRED_TYPE_GENERIC = 1;
        private const int CRED_PERSIST_LOCAL_MACHINE = 2;

        public bool SaveCredentials(string username, string password, string credentialId)
        {
            var secret = Encoding.Unicode.GetBytes(password ?? string.Empty);
            var blob = Marshal.AllocHGlobal(Math.Max(secret.Length, 1));
            try
            {
                Marshal.Copy(secret, 0, blob, secret.Length);
                var credential = new CREDENTIAL
                {
                    Type = CRED_TYPE_GENERIC,
                    TargetName = credentialId,
                    UserName = username,
                    CredentialBlobSize = secret.Length,
                    CredentialBlob = blob,
                    Persist = CRED_PERSIST_LOCAL_MACHINE
                };
                return CredWrite(ref credential, 0);
            }
            finally
            {
                Marshal.FreeHGlobal(blob);
            }
        }

        public bool DeleteCredentials(string credentialId)
        {
            return CredDelete(credentialId, CRED_TYPE_GENERIC, 0);
        }

        /// <summary>
        /// Returns null when no credential can be read under credentialId.
        /// </summary>
        public NetworkCredential GetCredentials(string credentialId)
        {
            if (!CredRead(credentialId, CRED_TYPE_GENERIC, 0, out var handle))
            {
                return null;
            }

            try
            {
                var credential = (CREDENTIAL)Marshal.PtrToStructure(handle, typeof(CREDENTIAL));
                var password = credential.CredentialBlobSize > 0
                    ? Marshal.PtrToStringUni(credential.CredentialBlob, credential.CredentialBlobSize / 2)
                    : string.Empty;
                return new NetworkCredential(credential.UserName, password);
            }
            finally
            {
                CredFree(handle);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CREDENTIAL
        {
            public int Flags;
            public int Type;
            public string TargetName;
            public string Comment;
            public long LastWritten;
            public int CredentialBlobSize;
            public IntPtr CredentialBlob;
            public int Persist;
            public int AttributeCount;
            public IntPtr Attributes;
            public string TargetAlias;
            public string UserName;
        }

        [DllImport("advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredWrite(ref CREDENTIAL credential, int flags);

        [DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredRead(string target, int type, int flags, out IntPtr credential);

        [DllImport("advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredDelete(string target, int type, int flags);

        [DllImport("advapi32.dll")]
        private static extern void CredFree(IntPtr buffer);
    }
}
