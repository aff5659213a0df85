/*
 * Prefixes a file name with a one-based version label.
 */
using System;

namespace MiraLor.FileSystemInteractions.NewFileNameFormatters
{
    public class VersionNameBuilder
    {
        public string Build(int version, string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            // The label number is version plus one, so version 0 with "a.txt" gives "[Version
            // 1]a.txt".
            return $"[Version {version + 1}]{fileName}";
        }
    }
}
