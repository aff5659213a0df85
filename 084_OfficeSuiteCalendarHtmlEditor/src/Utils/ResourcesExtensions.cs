/*
 * Reads resource text in one of two ways: from a file referenced in Resources.resx, found by a
 * relative path from the base directory, or by name through the ResourceManager.
 */
using OfficeSuite.Calendar.HtmlEditor.Properties;

namespace OfficeSuite.Calendar.HtmlEditor.Utils;

public static class ResourcesExtensions
{
    private static string LoadResource(string resourceKey)
    {
        var resourceFileName = ResXFileRefUtil.GetResXFileRefPath(@"..\..\..\..\OfficeSuite.Calendar.HtmlEditor\Properties\Resources.resx", resourceKey);
        string resourceString = null;
        if (resourceFileName != null)
        {
            // Reads the whole referenced file. A key that resolves to no path gives null instead.
            resourceString = System.IO.File.ReadAllText(resourceFileName);
        }

        return resourceString;
    }

    public static string GetResource(string name)
    {
        // Returns null when no string resource has that name.
        return Resources.ResourceManager.GetString(name);
    }
}
