/*
 * Base class that supplies directories, a cache size and font lookup, while subclasses must
 * provide the best-match font search and the update and cache file paths. GetFont asks the
 * subclass first and falls back to Module1.edu only when that returns null.
 */
namespace PDF
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Windows;

    public abstract class ResourceManager
    {
        public virtual string CMapDir
        {
            get
            {
                return Module1.edy();
            }
        }

        public virtual string JavascriptDir
        {
            get
            {
                // Builds the path from the executing assembly's folder and adds a trailing
                // backslash, so an assembly in dir gives dir\Resources\JS\.
                string location = Assembly.GetExecutingAssembly().Location;
                location = Path.GetDirectoryName(location);
                return location + @"\Resources\JS\";
            }
        }

        public virtual int XObjectCacheSize
        {
            get
            {
                // 0x10000000 is 268435456; a subclass overrides this property to change it.
                return 0x10000000;
            }
        }

        public virtual string ProductName
        {
            get
            {
                return null;
            }
        }

        public Uri GetFont(FontDescriptor descriptor, string cidFontCollection, ulong fallbackLevel, string modifiedFamily, FontDescriptorFlags? modifiedStyle, int? modifiedWeight, string modifiedStretch)
        {
            // fallbackLevel is narrowed from ulong to int for the subclass but passed unchanged to
            // the fallback.
            var url = GetBestMatchingFont(descriptor, cidFontCollection, (int) fallbackLevel, modifiedFamily, modifiedStyle, modifiedWeight, modifiedStretch);
            if (url != null)
            {
                return url;
            }
            // A missing weight defaults to 400; the uint cast below drops any fraction, so 550.7
            // becomes 550.
            float weight = 400f;
            if (descriptor.Weight != null)
            {
                weight = descriptor.Weight.Value;
            }
            string t = Module1.edu(
                descriptor.BaseFont, cidFontCollection, (uint) ((int) descriptor.Flags), (uint) weight, fallbackLevel);
            if (t == null)
            {
                return null;
            }
            // The Uri constructor throws UriFormatException when t is not a valid absolute URI.
            return new Uri(t, UriKind.Absolute);
        }

        protected abstract Uri GetBestMatchingFont(FontDescriptor descriptor, string cidFontCollection, int fallbackLevel, string modifiedFamily, FontDescriptorFlags? modifiedStyle, int? modifiedWeight, string modifiedStretch);

        public abstract string UpdateFile { get; }

        public abstract string CacheFile { get; }
    }
}
