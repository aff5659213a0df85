/*
 * Data contracts describing the stored open-file document: a Files array of OpenFileV2 records.
 * ToNewVersion copies each record into an OpenFile.
 */
using System.Runtime.Serialization;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor.FileSystemInteractions.Loading.V2
{
    [DataContract(Name = "OpenFiles", Namespace = "http://quarefen.com")]
    public class OpenFilesV2
    {
        [DataMember(Name = "Files")]
        public OpenFileV2[] Files { get; set; }
    }

    [DataContract(Name = "OpenFile", Namespace = "http://quarefen.com")]
    public class OpenFileV2
    {
        /// <summary>
        /// Declared as the abstract FileKeyV2. The concrete key type comes from the XML and
        /// resolves through FileKeyV2's KnownType list.
        /// </summary>
        [DataMember(Name = "FileKey")]
        public FileKeyV2 FileKey { get; set; }

        [DataMember(Name = "TempDirectory")]
        public string TempDirectory { get; set; }

        [DataMember(Name = "ProcessId")]
        public int ProcessId { get; set; }

        /// <summary>
        /// Nullable, so a record without a state keeps null instead of the enum's default value.
        /// </summary>
        [DataMember(Name = "State")]
        public FileState? State { get; set; }

        [DataMember(Name = "AccessDateTime")]
        public string AccessDateTime { get; set; }

        [DataMember(Name = "RealType")]
        public string RealType { get; set; }

        [DataMember(Name = "ApplicationName")]
        public string ApplicationName { get; set; }

        public OpenFile ToNewVersion()
        {
            // Copies every other field unchanged. Only the key is converted, through
            // ToNewVersionKey, which throws if FileKey is null.
            return new OpenFile
            {
                AccessDateTime = AccessDateTime,
                ApplicationName = ApplicationName,
                ProcessId = ProcessId,
                RealType = RealType,
                State = State,
                TempDirectory = TempDirectory,
                FileKey = FileKey.ToNewVersionKey()
            };
        }
    }
}
