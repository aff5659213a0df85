/*
 * Builds the HTML for a libraries page and loads its inputs from application resources.
 * GenerateHtml reads an HTML template and concatenates the four text sections of every given
 * LibsUsed in sequence order. It puts them in place of the matching {{...}} placeholders and
 * injects a theme-specific style block before the head's closing tag. LoadLibrariesXmlResource
 * deserializes one XML resource into a LibsUsed, and callers collect these and pass them to
 * GenerateHtml.
 */
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using QuareFen.Wpf.Themes;

namespace MiraLor.Controls.FileMenuWindow.About;

public static class LibrariesUsedGenerator
{
    public static string GenerateHtml(IEnumerable<LibsUsed> librariesUsed, ApplicationTheme theme)
    {
        string template = LoadTemplate();

        // Accumulator starting with null properties. String concatenation treats null as empty, so
        // merging sections "A" and "B" gives "AB". An empty input sequence leaves the properties
        // null.
        var logsUsed = new LibsUsed();
        foreach (var libs in librariesUsed)
        {
            logsUsed.LibrariesUsed += libs.LibrariesUsed;
            logsUsed.ThirdPartyLicenses += libs.ThirdPartyLicenses;
            logsUsed.OptionalNotices += libs.OptionalNotices;
            logsUsed.Descriptions += libs.Descriptions;
        }

        // Replace with a null value deletes the placeholder, so an empty sequence yields the
        // template with its slots removed.
        template = template.Replace("{{LibrariesUsed}}", logsUsed.LibrariesUsed);
        template = template.Replace("{{ThirdPartyLicenses}}", logsUsed.ThirdPartyLicenses);
        template = template.Replace("{{OptionalNotices}}", logsUsed.OptionalNotices);
        template = template.Replace("{{Descriptions}}", logsUsed.Descriptions);

        const string darkThemeStyle = @"
                                    <style>
                                        body {
                                            background-color: #1E1E1E; 
                                            color: #C6C6C6; 
                                        }
                                        a { 
                                            color: #52B7FF; 
                                        }
                                        a:hover { 
                                            color: #0B6CA1; 
                                        }
                                    </style>";

        const string defaultThemeStyle = @"
                                <style>
                                    body {
                                        background-color: white; 
                                        color: #5B5B5B; 
                                    }
                                    a { 
                                        color: #0d7eb9; 
                                    }
                                    a:hover { 
                                        color: #0b6ca1; 
                                    }
                                </style>";

        // Only the Black theme gets the dark palette; every other theme falls back to the default
        // one.
        var style = theme == ApplicationTheme.Black ? darkThemeStyle : defaultThemeStyle;

        // Inserting just before </head> puts this style after any style already in the head, so
        // its rules win ties. A template without </head> is returned unstyled.
        int headEndIndex = template.IndexOf("</head>");
        if (headEndIndex != -1)
        {
            template = template.Insert(headEndIndex, style);
        }

        return template;
    }

    public static LibsUsed LoadLibrariesXmlResource(Uri uri)
    {
        using (var fileStream = Application.GetResourceStream(uri).Stream)
        {
            var xmlSerializer = new XmlSerializer(typeof(LibsUsed));
            var libsUsed = xmlSerializer.Deserialize(fileStream) as LibsUsed;
            return libsUsed;
        }
    }

    private static string LoadTemplate()
    {
        return LoadResource(
            new Uri("pack://application:,,,/OfficeSuite;component/libsusedtemplate.html"));
    }

    private static string LoadResource(Uri uri)
    {
        using (var fileStream = Application.GetResourceStream(uri).Stream)
        {
            using (var reader = new StreamReader(fileStream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
