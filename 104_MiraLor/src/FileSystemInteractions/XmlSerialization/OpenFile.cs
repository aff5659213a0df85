/*
 * Describes one open file as a data contract for XML storage. The explicit Name values fix the
 * element names, so renaming a property leaves the saved format unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace MiraLor.FileSystemInteractions.XmlSerialization
{
    [DataContract(Name = "OpenFile", Namespace = "http://officesuite.example")]
    public class OpenFile
    {
        [DataMember(Name = "FileKey")]
        public FileKey FileKey { get; set; }

        [DataMember(Name = "TempDirectory")]
        public String TempDirectory { get; set; }

        [DataMember(Name = "ProcessId")]
        public int ProcessId { get; set; }

        /// <summary>
        /// Nullable, so a file can be stored with no state recorded.
        /// </summary>
        [DataMember(Name = "State")]
        public FileState? State { get; set; }

        [DataMember(Name = "AccessDateTime")]
        public String AccessDateTime { get; set; }

        [DataMember(Name="RealType")]
        public String RealType { get; set; }

        [DataMember(Name = "ApplicationName")]
        public String ApplicationName { get; set; }
    }
}
