using CefSharp;

namespace OfficeSuite.Mail.Cef
{
    /// <summary>
    /// Serves the pages' own files (scripts, styles, templates) from the resources.
    /// </summary>
    public interface IStaticResourceHandler : IResourceHandler
    {
    }

    /// <summary>
    /// Takes an image that the page posts as a base64 data URL.
    /// </summary>
    public interface IBase64FormDataResourceHandler : IResourceHandler
    {
    }

    /// <summary>
    /// Takes an image file that the page posts by its local path.
    /// </summary>
    public interface ILocalImageFileFormDataResourceHandler : IResourceHandler
    {
    }

    /// <summary>
    /// Serves the parts of a message that its body names by content id (cid:).
    /// </summary>
    public interface ICidResourceHandler : IResourceHandler
    {
    }

    /// <summary>
    /// Serves a message's body and its context to the viewer or editor page.
    /// </summary>
    public interface IMailMessageResourceHandler : IResourceHandler
    {
    }
}
