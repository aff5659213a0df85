namespace OfficeSuite.Contacts.VCardParser.Models;

/// <summary>A PHOTO value: base64 contents when embedded, otherwise the URL of the picture.</summary>
public class Photo
{
    public Photo(bool isEmbedded, string extension, string contents)
    {
        IsEmbedded = isEmbedded;
        Extension = extension;
        Contents = contents;
    }

    public bool IsEmbedded { get; }
    public string Extension { get; }
    public string Contents { get; }
}
