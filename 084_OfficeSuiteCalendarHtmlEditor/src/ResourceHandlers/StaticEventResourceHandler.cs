/*
 * Serves the fixed set of scripts and stylesheets loaded by the event editor and viewer pages,
 * taken from embedded resources. A static dictionary maps each file name to its content and MIME
 * type. TryGetResource, called through the StaticResourceHandler base, answers lookups against it.
 * Twelve entries are JavaScript and one is CSS, and the table is built once and shared by all
 * instances.
 */
using OfficeSuite.Mail.Cef;
using OfficeSuite.Calendar.HtmlEditor.Properties;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.HtmlEditor.ResourceHandlers
{
  internal class StaticEventResourceHandler : StaticResourceHandler
  {
    /// <summary>
    /// Keys are plain file names compared with the dictionary's default ordinal, case-sensitive
    /// comparer, so "jquery.js" matches but "JQuery.js" does not.
    /// </summary>
    private static readonly Dictionary<string, ExtendedResourceDescriptor> resourceDictionary =
        new Dictionary<string, ExtendedResourceDescriptor>
        {
          {
            "jquery.js", new ExtendedResourceDescriptor
                          {
                            ResourceFileContent = SharedResources.Jquery,
                            MimeType = "text/javascript"
                          }
          },
          {
            "application.js",
            new ExtendedResourceDescriptor
            {
              ResourceFileContent = SharedResources.ApplicationScript,
              MimeType = "text/javascript"
            }
          },
          {
            "html-view.js",
            new ExtendedResourceDescriptor
            {
              ResourceFileContent = SharedResources.HtmlViewScript,
              MimeType = "text/javascript"
            }
          },
          {
            "html-editor.js",
            new ExtendedResourceDescriptor
            {
              ResourceFileContent = SharedResources.HtmlEditorScript,
              MimeType = "text/javascript"
            }
          },
          {
            $"calendar-editor-application.js",
            new ExtendedResourceDescriptor
            {
              ResourceFileContent = Resources.calendar_editor_application,
              Key = "calendar_editor_application",
              MimeType = "text/javascript"
            }
          },
          {
            $"calendar-viewer-application.js",
            new ExtendedResourceDescriptor
            {
              ResourceFileContent = Resources.calendar_viewer_application,
              Key = "calendar_viewer_application",
              MimeType = "text/javascript"
            }
          },
          {
            "linkify.min.js",
            new ExtendedResourceDescriptor
            {
              ResourceFileContent = SharedResources.Linkify,
              MimeType = "text/javascript"
            }
          },
          {
            "linkify-element.min.js",
            new ExtendedResourceDescriptor
            {
              ResourceFileContent = SharedResources.LinkifyElement,
              MimeType = "text/javascript"
            }
          },
          {
            "linkify-string.min.js",
            new ExtendedResourceDescriptor
            {
              ResourceFileContent = SharedResources.LinkifyString,
              MimeType = "text/javascript"
            }
          },
          {
            "html-editor-lib.min.js",
            new ExtendedResourceDescriptor
            {
              ResourceFileContent = SharedResources.HtmlEditorLibScript,
              MimeType = "text/javascript"
            }
          },
          {
            "html-editor-lib.min.css",
            new ExtendedResourceDescriptor
            {
              ResourceFileContent = SharedResources.HtmlEditorLibCss,
              MimeType = "text/css"
            }
          },
          {
            "mark.min.js",
            new ExtendedResourceDescriptor
            {
              ResourceFileContent = SharedResources.Mark,
              MimeType = "text/javascript"
            }
          },
          {
            "xregexp-all.js",
            new ExtendedResourceDescriptor
            {
              ResourceFileContent = SharedResources.XRegExp,
              MimeType = "text/javascript"
            }
          }
        };

    /// <summary>
    /// Returns true with the matching descriptor for a known file name. Any other key, including
    /// one that differs only in case, gives false and a null descriptor.
    /// </summary>
    protected override bool TryGetResource(string key, out ResourceDescriptor resourceDescriptor)
    {
      // The out parameter must be assigned on every path, so it starts as null for the miss case.
      resourceDescriptor = null;
      var result = false;

      if (resourceDictionary.TryGetValue(key, out var extendedDescriptor))
      {
        // The ExtendedResourceDescriptor is handed back through its ResourceDescriptor base type.
        resourceDescriptor = extendedDescriptor;
        result = true;
      }

      return result;
    }

    /// <summary>
    /// Adds a Key string to the base descriptor. In the table above it is set only for the two
    /// calendar application scripts and left null for the shared resources.
    /// </summary>
    private class ExtendedResourceDescriptor : ResourceDescriptor
    {
      public string Key { get; set; }
    }
  }
}
