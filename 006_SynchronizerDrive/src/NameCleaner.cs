/*
 * Removes all trailing slashes from a name, so "docs//" becomes "docs". Appends one slash to a
 * name when it is a directory.
 */
using System;

namespace Synchronizer.Drive
{
    public static class NameCleaner
    {
        public static string Clean(string name)
        {
            return name.TrimEnd('/');
        }

        public static string AddPostfixIfDirectory(string name, bool isDirectory)
        {
            return name + (isDirectory ? "/" : String.Empty);
        }
    }
}
