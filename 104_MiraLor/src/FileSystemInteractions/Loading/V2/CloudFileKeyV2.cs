/*
 * A cloud file key in its serialized data-contract form, identified by account id and file key. It
 * converts itself into the current CloudFileKey.
 */
using MiraLor.FileSystemInteractions.XmlSerialization;
using System;
using System.Runtime.Serialization;

namespace MiraLor.FileSystemInteractions.Loading.V2
{
    [DataContract(Name = "CloudFileKey", Namespace = "http://quarefen.com")]
    public class CloudFileKeyV2 : FileKeyV2
    {
        /// <summary>
        /// The private fields carry the DataMember attributes, so the serializer fills them
        /// directly. Deserialization does not run the constructor, so its null checks apply only to
        /// keys built in code.
        /// </summary>
        [DataMember(Name = "AccountId")]
        private string _accountId;

        [DataMember(Name = "FileKey")]
        private string _fileKey;

        public CloudFileKeyV2(string accountId, string fileKey)
        {
            if (accountId == null)
            {
                throw new ArgumentNullException("accountId");
            }

            if (fileKey == null)
            {
                throw new ArgumentNullException("fileKey");
            }

            _accountId = accountId;
            _fileKey = fileKey;
        }

        public string AccountId
        {
            get { return _accountId; }
        }

        public string FileKey
        {
            get { return _fileKey; }
        }

        public override bool Equals(object obj)
        {
            if (obj is CloudFileKeyV2 cloudFileKey)
            {
                // Two keys are equal only when both account id and file key match exactly, with
                // ordinal, case-sensitive string comparison.
                return AccountId == cloudFileKey.AccountId && FileKey == cloudFileKey.FileKey;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // XOR of both hashes, consistent with Equals comparing the same two strings.
            return AccountId.GetHashCode() ^ FileKey.GetHashCode();
        }

        public override FileKey ToNewVersionKey()
        {
            // The account id is passed twice: as the key's account, and together with the file key
            // to build the CloudFileId.
            return new CloudFileKey(AccountId, new CloudFileId(AccountId, FileKey));
        }

        public override string ToString()
        {
            return string.Format("AccountId: {0}, FileKey: {1}", AccountId, FileKey);
        }
    }
}
