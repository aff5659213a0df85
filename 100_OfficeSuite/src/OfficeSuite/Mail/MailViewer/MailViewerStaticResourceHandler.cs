/*
 * Serves the fixed set of embedded scripts that the mail page header loads from the embedded
 * resource URL. A static dictionary maps file names to their content and MIME type. The base
 * StaticResourceHandler resolves each request through TryGetResource. The dictionary is built once
 * and shared by every instance, so creating a handler per request costs no resource copying.
 */
using CefSharp;
using OfficeSuite.Mail.Cef;
using System.Collections.Generic;
namespace OfficeSuite.Mail.MailViewer;

public class MailViewerStaticResourceHandler : StaticResourceHandler
{
    public MailViewerStaticResourceHandler()
        : base()
    {

    }

    /// <summary>
    /// Keys are the file names used in the script tags of the page header. The default comparer is
    /// ordinal, so a name must match exactly, including case. All entries are served as
    /// text/javascript.
    /// </summary>
    private static readonly IDictionary<string, ResourceDescriptor> resourceDictionary =
        new Dictionary<string, ResourceDescriptor>
        {
            { "jquery.js", new ResourceDescriptor
                {
                    ResourceFileContent = SharedResources.Jquery, MimeType = "text/javascript"
                }
            },
            { "html-view.js", new ResourceDescriptor
                {
                    ResourceFileContent = SharedResources.HtmlViewScript, MimeType = "text/javascript"
                }
            },
            { "application.js", new ResourceDescriptor
                {
                    ResourceFileContent = SharedResources.ApplicationScript, MimeType = "text/javascript"
                }
            },
            { "mail-viewer-application.js", new ResourceDescriptor
                {
                    ResourceFileContent = MailViewerResources.MailViewerApplicationScript, MimeType = "text/javascript"
                }
            },
            { "linkify.min.js", new ResourceDescriptor
                {
                    ResourceFileContent = SharedResources.Linkify, MimeType = "text/javascript"
                }
            },
            { "linkify-element.min.js", new ResourceDescriptor
                {
                    ResourceFileContent = SharedResources.LinkifyElement, MimeType = "text/javascript"
                }
            },
            { "linkify-string.min.js", new ResourceDescriptor
                {
                    ResourceFileContent = SharedResources.LinkifyString, MimeType = "text/javascript"
                }
            },
            { "xregexp-all.js", new ResourceDescriptor
                {
                    ResourceFileContent = SharedResources.XRegExp, MimeType = "text/javascript"
                }
            },
            { "mark.min.js", new ResourceDescriptor
                {
                    ResourceFileContent = SharedResources.Mark, MimeType = "text/javascript"
                }
            },
        };

    /// <summary>
    /// A key that is not in the dictionary returns false with resource set to null.
    /// </summary>
    protected override bool TryGetResource(
        string key,
        out ResourceDescriptor resource)
    {
        return resourceDictionary.TryGetValue(key, out resource);
    }
}
