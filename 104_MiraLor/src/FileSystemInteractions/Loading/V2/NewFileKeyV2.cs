/*
 * A key in serialized form for a new, unsaved file, identified only by its file name.
 */
using MiraLor.FileSystemInteractions.XmlSerialization;
using System;
using System.Runtime.Serialization;

namespace MiraLor.FileSystemInteractions.Loading.V2
{
    [DataContract(Name = "NewFileKey", Namespace = "http://quarefen.com")]
    public class NewFileKeyV2 : FileKeyV2
    {
        /// <summary>
        /// Set directly by the serializer when loading, so the constructor's null check covers only
        /// keys built in code.
        /// </summary>
        [DataMember(Name = "FileName")]
        private string _fileName;

        public NewFileKeyV2(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            _fileName = fileName;
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public override bool Equals(object obj)
        {
            if (obj is NewFileKeyV2 newFileKey)
            {
                // Equality is an exact, case-sensitive match of the file name, and the hash uses
                // the same string.
                return FileName == newFileKey.FileName;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return FileName.GetHashCode();
        }

        public override FileKey ToNewVersionKey()
        {
            // Converts into the current NewFileKey with the same name.
            return new NewFileKey(FileName);
        }

        public override string ToString()
        {
            return string.Format("File name: {0}", FileName);
        }
    }
}
