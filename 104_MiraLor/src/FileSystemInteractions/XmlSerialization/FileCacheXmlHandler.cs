namespace MiraLor.FileSystemInteractions.XmlSerialization;

/// <summary>
/// The XML of the file cache: the namespace that all the file keys are written in.
/// </summary>
internal static class FileCacheXmlHandler
{
    public const string XmlNameSpace = "http://quarefen.com";
}
