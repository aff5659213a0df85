/*
 * Data contract root holding the array of open files serialized under the name Files.
 */
using System.Runtime.Serialization;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor.FileSystemInteractions.Loading;

[DataContract(Namespace = "http://quarefen.com", Name = "OpenFiles")]
public class OpenFiles
{
    [DataMember(Name = "Files")]
    public OpenFile[] Files { get; set; }
}
