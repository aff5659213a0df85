/*
 * A local file key in its serialized form, identified only by its file path.
 */
using MiraLor.FileSystemInteractions.XmlSerialization;
using System;
using System.Runtime.Serialization;

namespace MiraLor.FileSystemInteractions.Loading.V2
{
    [DataContract(Name = "LocalFileKey", Namespace = "http://quarefen.com")]
    public class LocalFileKeyV2 : FileKeyV2
    {
        /// <summary>
        /// Filled straight from XML on deserialization, so the constructor's null check does not
        /// guard loaded keys.
        /// </summary>
        [DataMember(Name = "FilePath")]
        private string _filePath;

        public LocalFileKeyV2(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            _filePath = filePath;
        }

        public string FilePath
        {
            get { return _filePath; }
        }

        public override bool Equals(object obj)
        {
            if (obj is LocalFileKeyV2 localFileKey)
            {
                // Paths are compared ordinally and case-sensitively, so "C:\A.txt" and "c:\a.txt"
                // count as different keys.
                return FilePath == localFileKey.FilePath;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return FilePath.GetHashCode();
        }

        public override FileKey ToNewVersionKey()
        {
            // Converts into the current LocalFileKey carrying the same path.
            return new LocalFileKey(FilePath);
        }

        public override string ToString()
        {
            return string.Format("File path: {0}", FilePath);
        }
    }
}
