using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace PDF
{
    /// <summary>
    /// Digest algorithm.
    /// </summary>
    public enum DigestAlgorithm
    {
        /// <summary>
        /// Starts at zero, so default(DigestAlgorithm) is Unknown; the timestamp getter relies on
        /// this order for its cast.
        /// </summary>
        Unknown,
        MD5,
        SHA1,
        SHA256,
        SHA384,
        SHA512
    }

    /// <summary>
    /// Encryption algorithm.
    /// </summary>
    public enum EncryptAlgorithm
    {
        /// <summary>
        /// Starts at zero, so a default value means Unknown.
        /// </summary>
        Unknown,
        RSA,
        DSA
    }

    /// <summary>
    /// Certification signature access permissions.
    /// </summary>
    public enum MDPAccessPermissions
    {
        /// <summary>
        /// Unknown is zero and is the value set by the SigningInfo constructor.
        /// </summary>
        Unknown,
        AllForbidden,
        FormsOnly,
        Annotating,
        Filling
    }

    /// <summary>
    /// Represents information for signing signature.
    /// </summary>
    public class SigningInfo
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SigningInfo( SignatureFormField field )
        {
            // Every algorithm and permission starts as Unknown until the caller sets it.
            mType = SignatureType.Unknown;
            mDigestAlgorithm = DigestAlgorithm.Unknown;
            mEncryptAlgorithm = EncryptAlgorithm.Unknown;
            mMDPAccessPermissions = MDPAccessPermissions.Unknown;

            // Lock data is copied only when the field has a lock action; otherwise the list stays
            // empty and the lock action keeps its default.
            if (field.HasLockAction)
            {
                mFieldsLockAction = field.LockAction;
                // Names are copied, so later edits to FieldNames do not change the field.
                foreach (string name in field.LockFieldNames)
                    mFieldNames.Add(name);
            }
            GC.KeepAlive(this);
        }
    
        /// <summary>
        /// Signature type.
        /// </summary>
        public SignatureType Type
        {
            get { return mType; }
            set { mType = value; }
        }

        /// <summary>
        /// Digest algorithm.
        /// </summary>
        public DigestAlgorithm DigestAlgorithm
        {
            get { return mDigestAlgorithm; }
            set { mDigestAlgorithm = value; }
        }

        /// <summary>
        /// Encrypt algorithm.
        /// </summary>
        public EncryptAlgorithm EncryptAlgorithm
        {
            get { return mEncryptAlgorithm; }
            set { mEncryptAlgorithm = value; }
        }

        /// <summary>
        /// Sets certification signature access permissions.
        /// </summary>
        public MDPAccessPermissions MDPAccessPermissions
        {
            get { return mMDPAccessPermissions; }
            set { mMDPAccessPermissions = value; }
        }

        /// <summary>
        /// Timestamp server URL.
        /// </summary>
        public Uri? TimestampServerUrl
        {
            get{ return mTimestampServerUrl; }
            set
            {
                // Only http and https are accepted; other schemes raise error -996 and the stored
                // URL stays unchanged. Null clears it.
                if (value != null && value.Scheme != Uri.UriSchemeHttp && value.Scheme != Uri.UriSchemeHttps)
                    Error.ThrowIfError(-996);
                mTimestampServerUrl = value;
            }
        }

        /// <summary>
        /// Sets field lock action.
        /// </summary>
        public FieldsLockAction LockAction
        {
            get { return mFieldsLockAction; }
            set { mFieldsLockAction = value; }
        }

        /// <summary>
        /// Specifies whether to add Revocation Information (Adobe.PPKLite/SubFilter='ETSI.RFC3161').
        /// </summary>
        public bool AddRevocationInfo
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mAddRevocationInfo; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mAddRevocationInfo = value; }
        }

        /// <summary>
        /// Collection of field names to which the lock applies.
        /// </summary>
        public ICollection<string> FieldNames
        {
            get 
            {
                // Returns the live list, so callers may add or remove names directly.
                return mFieldNames;
            }
        }

        /// <summary>
        /// Signature type.
        /// </summary>
        SignatureType mType;

        /// <summary>
        /// Digest type.
        /// </summary>
        DigestAlgorithm mDigestAlgorithm;

        /// <summary>
        /// Encryption type.
        /// </summary>
        EncryptAlgorithm mEncryptAlgorithm;

        /// <summary>
        /// Certification signature access permissions.
        /// </summary>
        MDPAccessPermissions mMDPAccessPermissions;

        /// <summary>
        /// Fields lock action.
        /// </summary>
        FieldsLockAction mFieldsLockAction;

        /// <summary>
        /// Collection of field names to which the lock applies.
        /// </summary>
        List<string> mFieldNames = new List<string>();

        /// <summary>
        /// Timestamp server URL.
        /// </summary>
        private Uri? mTimestampServerUrl;

        /// <summary>
        /// Specifies whether to add Revocation Information.
        /// </summary>
        private bool mAddRevocationInfo;
    };
}
