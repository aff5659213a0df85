/*
 * Reads a stored credential from the Windows credential store through the native CredReadW
 * function and returns it as a managed Credential object. ReadCredential calls CredRead with a
 * custom marshaler on its out parameter. The interop layer gets the shared Marshaler through
 * GetInstance and passes the returned native pointer to MarshalNativeToManaged. That method copies
 * the native CREDENTIALW layout into a Credential, and the pointer then goes to CleanUpNativeData,
 * which releases it with CredFree. If CredRead reports failure, ReadCredential throws an exception
 * that carries the last Win32 error code.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;
using System.Security;
using System.Text;
using QuareFen.Core.Contracts.Interfaces;

namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    /// <summary>
    /// Loading credentials for communication with certificate via certificate thumbprint from windows secure store.
    /// </summary>
    internal class CredentialManager : ICredentialsManager
    {
        /// <summary>
        /// Used only for the entry and exit debug traces in ReadCredential.
        /// </summary>
        private readonly ILogger logger;

        public CredentialManager(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// The numeric values are passed straight through to CredReadW as a uint, so each one must
        /// keep its native value; MaximumEx works out to 7 + 1000 = 1007.
        /// </summary>
        public enum CredType : uint
        {
            Generic = 1,
            DomainPassword = 2,
            DomainCertificate = 3,
            DomainVisiblePassword = 4,
            GenericCertificate = 5,
            DomainExtended = 6,
            Maximum = 7,        // Maximum supported cred type
            MaximumEx = Maximum + 1000,  // Allow new applications to run on old OSes
        }

        /// <summary>
        /// The native Persist field is a plain uint that is cast to this enum, so the values must
        /// match the native persistence constants.
        /// </summary>
        public enum CredPersistence : uint
        {
            Session = 1,
            LocalMachine = 2,
            Enterprise = 3
        }

        /// <summary>
        /// Reads the credential.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="type">The type.</param>
        /// <returns>Credential object containing the target name.</returns>
        public CredentialManager.Credential ReadCredential(string serviceName, CredentialManager.CredType type = CredentialManager.CredType.Generic)
        {
            this.logger.LogDebug($"{nameof(CredentialManager)}.{nameof(this.ReadCredential)}: Entry");

            CredentialManager.Credential credential;
            // The third argument is a reserved flags value and is always 0. A missing target or
            // any other native failure makes CredRead return false.
            if (!CredRead(serviceName, type, 0, out credential))
            {
                // GetLastWin32Error gives a meaningful code here only because the import declares
                // SetLastError = true.
                throw new Exception($"CredRead() failed with error code {Marshal.GetLastWin32Error()}.");
            }

            this.logger.LogDebug($"{nameof(CredentialManager)}.{nameof(this.ReadCredential)}: Exit");
            return credential;
        }

        /// <summary>
        /// CharSet.Unicode matches the wide CredReadW entry point. The MarshalType string names the
        /// nested Marshaler type with '+' separators and is resolved at run time, so renaming or
        /// moving Credential or Marshaler breaks this call.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        private static extern bool CredRead(string target, CredType type, int reservedFlag, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "OfficeSuite.Calendar.Meetings.Teams.Authentication.CredentialManager+Credential+Marshaler")] out Credential credential);

        /// <summary>
        /// Releases the buffer that CredRead allocated. Its only caller is CleanUpNativeData, after
        /// the data has been copied into managed objects.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "CredFree", SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        private static extern void CredFree([In] IntPtr cred);

        public class CredentialAttribute
        {
            public string Keyword;
            public uint Flags;
            public uint ValueSize;
            public byte[] Value;
        }

        /// <summary>
        /// A fully managed copy of the native record. Its strings and blob stay valid after the
        /// native buffer is freed.
        /// </summary>
        public class Credential
        {
            public uint Flags { get; set; }

            public CredType Type { get; set; }

            public string TargetName { get; set; }

            public string Comment { get; set; }

            public FILETIME LastWritten { get; set; }

            public byte[] CredentialBlob { get; set; }

            public CredPersistence Persist { get; set; }

            public CredentialAttribute[] Attributes { get; set; }

            public string TargetAlias { get; set; }

            public string UserName { get; set; }

            public override string ToString()
            {
                return $"CredType: {this.Type}, TargetName: {this.TargetName}, UserName: {this.UserName}, Secret: {(this.CredentialBlob != null
                   ? UnicodeEncoding.Unicode.GetString(this.CredentialBlob)
                   : string.Empty)}";
            }

            // Making use of well documented pinvoke signature: https://learn.microsoft.com/en-us/windows/win32/api/wincred/ns-wincred-credentialw
            public class Marshaler : ICustomMarshaler
            {
                /// <summary>
                /// A single shared instance. The marshaler holds no per-call state, so GetInstance
                /// returns it for any cookie.
                /// </summary>
                private static Credential.Marshaler _instance = new CredentialManager.Credential.Marshaler();

                private Marshaler()
                {
                }

                public static ICustomMarshaler GetInstance(string cookie)
                {
                    return _instance;
                }

                public object MarshalNativeToManaged(IntPtr pNativeData)
                {
                    // A zero pointer becomes a null Credential rather than an exception.
                    if (pNativeData == IntPtr.Zero)
                    {
                        return null;
                    }

                    // PtrToStructure copies every field and turns each LPWStr pointer into a
                    // managed string, so nothing here refers to native memory afterwards.
                    var ncred =
                       (NATIVE_CREDENTIAL)Marshal.PtrToStructure(pNativeData, typeof(NATIVE_CREDENTIAL));
                    var cred = new Credential
                    {
                        UserName = ncred.UserName,
                        TargetName = ncred.TargetName,
                        TargetAlias = ncred.TargetAlias,
                        Persist = (CredPersistence)ncred.Persist,
                        Comment = ncred.Comment,
                        Flags = ncred.Flags,
                        LastWritten = ncred.LastWritten,
                        Type = (CredType)ncred.Type
                    };

                    // The blob is copied only when both its size and its pointer are nonzero;
                    // otherwise CredentialBlob stays null. For example, a size of 12 gives a new
                    // 12-byte array filled from the native pointer.
                    if (ncred.CredentialBlobSize != 0 && ncred.CredentialBlob != IntPtr.Zero)
                    {
                        cred.CredentialBlob = new byte[ncred.CredentialBlobSize];
                        Marshal.Copy(ncred.CredentialBlob, cred.CredentialBlob, 0, (int)ncred.CredentialBlobSize);
                    }

                    return cred;
                }

                /// <summary>
                /// The credential parameter is out-only, so only the native-to-managed direction is
                /// ever requested.
                /// </summary>
                public IntPtr MarshalManagedToNative(object obj)
                {
                    throw new NotSupportedException();
                }

                /// <summary>
                /// Runs after the conversion and frees the native record. A zero pointer is skipped
                /// because nothing was allocated.
                /// </summary>
                public void CleanUpNativeData(IntPtr pNativeData)
                {
                    if (pNativeData == IntPtr.Zero)
                    {
                        return;
                    }

                    // Free the memory allocated by CredRead
                    CredFree(pNativeData);
                }

                public void CleanUpManagedData(object ManagedObj)
                {
                }

                /// <summary>
                /// Reports the size of the sequential native layout that is declared below.
                /// </summary>
                public int GetNativeDataSize()
                {
                    return Marshal.SizeOf(typeof(NATIVE_CREDENTIAL));
                }

                // Layout for credentials: https://learn.microsoft.com/en-us/windows/win32/api/wincred/ns-wincred-credentialw
                [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
                private class NATIVE_CREDENTIAL
                {
                    /// <summary>
                    /// Sequential layout maps fields by position, so this order must match the
                    /// native CREDENTIALW structure exactly.
                    /// </summary>
                    public uint Flags;
                    public uint Type;

                    [MarshalAs(UnmanagedType.LPWStr)]
                    public string TargetName;

                    [MarshalAs(UnmanagedType.LPWStr)]
                    public string Comment;

                    public FILETIME LastWritten;
                    /// <summary>
                    /// The byte count of the buffer that CredentialBlob points to;
                    /// MarshalNativeToManaged uses it as the copy length.
                    /// </summary>
                    public uint CredentialBlobSize;
                    public IntPtr CredentialBlob;
                    public uint Persist;
                    public uint AttributeCount;
                    public IntPtr Attributes;

                    [MarshalAs(UnmanagedType.LPWStr)]
                    public string TargetAlias;

                    [MarshalAs(UnmanagedType.LPWStr)]
                    public string UserName;
                }

                [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
                private class NATIVE_CREDENTIAL_ATTRIBUTE
                {
                    [MarshalAs(UnmanagedType.LPWStr)]
                    public string Keyword;

                    [MarshalAs(UnmanagedType.U4)]
                    public uint Flags;

                    [MarshalAs(UnmanagedType.U4)]
                    public uint ValueSize;

                    public IntPtr Value;
                }
            }
        }
    }
}
