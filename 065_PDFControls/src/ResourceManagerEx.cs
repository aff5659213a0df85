/*
 * Supplies the cache file paths, XObject cache size and product name that the base ResourceManager
 * reads, and resolves PDF font descriptors to installed font files. Font lookup starts from
 * SystemFontSelector's choice; at fallback level 0, when the caller gives any name, style, weight
 * or stretch hint, it tries to refine that choice through WPF typefaces and otherwise keeps the
 * selector's font.
 */
using System;
using System.Windows;
using PDF.Annotations;
using PDF.Controls;
using PDF.Internal;

namespace PDF.Controls
{
    public class ResourceManagerEx : ResourceManager
    {
        /// <summary>
        /// Chains to the three-argument constructor with a fixed default XObject cache size.
        /// </summary>
        public ResourceManagerEx(string cacheDir, string productName) : this(cacheDir, 134217728, productName)
        {
        }

        public ResourceManagerEx(string cacheDir, int xObjectCacheSize, string ProductName)
        {
            mXObjectCacheSize = xObjectCacheSize;
            // A null cacheDir leaves CacheDir null, which makes UpdateFile and CacheFile return
            // null; otherwise DirectoryInfo makes the path absolute, so "cache" under working
            // directory C:\app becomes C:\app\cache.
            if (cacheDir != null)
            {
                var dirInfo = new System.IO.DirectoryInfo(cacheDir);
                CacheDir = dirInfo.FullName;
            }
            mProductName = ProductName;
        }

        public string CacheDir { get; protected set; }    
        public override string UpdateFile
        {
            get
            {
                if (CacheDir == null)
                {
                    return null;
                }
                return CacheDir + @"\.update";
            }
        }
        public override string CacheFile
        {
            get
            {
                if (CacheDir == null)
                {
                    return null;
                }
                return CacheDir + @"\cached.pdf";
            }
        }
        public override int XObjectCacheSize
        {
            get
            {
                return mXObjectCacheSize;
            }
        }
        public override string ProductName
        {
            get
            {
                return mProductName;
            }
        }
        int mXObjectCacheSize;
        string mProductName;

        protected override Uri GetBestMatchingFont(FontDescriptor descriptor, string cidFontCollection, int fallback_level, 
            string fontName, FontDescriptorFlags? style, int? weight, string stretch)
        {
            // 400 is used as the weight when the descriptor gives none.
            int fontWeight = 400;
            if (descriptor.Weight != null)
                fontWeight = (int)descriptor.Weight;
            // The descriptor's base font takes precedence over the fontName argument.
            string fontBaseName = descriptor.BaseFont ?? fontName;
            var ret = SystemFontSelector.SelectFont(fontBaseName, cidFontCollection, descriptor.Flags, fontWeight, fallback_level);
            // No selector match means no font at all, and no refinement is attempted.
            if (ret == null)
                return null;
            // Refinement runs only at fallback level 0 and only if at least one hint was given;
            // otherwise the selector's font is returned unchanged.
            if (fallback_level == 0 && (fontName != null || style != null || weight != null || stretch != null))
            {
                // find a font that matches this description properly
                var typeface = new System.Windows.Media.GlyphTypeface(ret);
                // Without a name, the selected font's en-US family name is used so the lookups
                // below have a family to search.
                if (fontName == null) fontName = typeface.FamilyNames[new System.Globalization.CultureInfo("en-US")];
                FontStyle fStyle;
                // Only the Italic flag decides the style; with no style hint, the selected
                // typeface's own style is kept.
                if (style != null)
                    fStyle = (style & FontDescriptorFlags.Italic) != 0 ? FontStyles.Italic : FontStyles.Normal;
                else
                    fStyle = typeface.Style;
                FontWeight fWeight;
                if (weight != null)
                    fWeight = FontWeight.FromOpenTypeWeight(weight.Value);
                else
                    fWeight = typeface.Weight;
                var fStretch = FontStretchByName(stretch, typeface.Stretch);
                var font = new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily(fontName), fStyle, fWeight, fStretch);
                // Three attempts in order, with the first glyph typeface found winning: the family
                // with style, weight and stretch; then the family name alone; then any system
                // family whose name starts with fontName, ignoring case, so "Arial" can match
                // "Arial Narrow".
                if (font.TryGetGlyphTypeface(out typeface))
                    return typeface.FontUri;
                font = new System.Windows.Media.Typeface(fontName);
                if (font.TryGetGlyphTypeface(out typeface))
                    return typeface.FontUri;
                foreach (var ff in System.Windows.Media.Fonts.SystemFontFamilies)
                    foreach (var ffName in ff.FamilyNames.Values)
                        if (ffName.StartsWith(fontName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            font = new System.Windows.Media.Typeface(ff, fStyle, fWeight, fStretch);
                            if (font.TryGetGlyphTypeface(out typeface))
                                return typeface.FontUri;
                        }
            }
            // Reached when no refinement step found a glyph typeface.
            return ret;
        }

        /// <summary>
        /// Names must match exactly, case included; null or unknown names such as "condensed"
        /// return defaultStretch.
        /// </summary>
        FontStretch FontStretchByName(string name, FontStretch defaultStretch)
        {
            if (name == null)
                return defaultStretch;
            if (name == "UltraCondensed")
                return FontStretches.UltraCondensed;
            if (name == "ExtraCondensed")
                return FontStretches.ExtraCondensed;
            if (name == "Condensed")
                return FontStretches.Condensed;
            if (name == "SemiCondensed")
                return FontStretches.SemiCondensed;
            if (name == "Normal")
                return FontStretches.Normal;
            if (name == "SemiExpanded")
                return FontStretches.SemiExpanded;
            if (name == "Expanded")
                return FontStretches.Expanded;
            if (name == "ExtraExpanded")
                return FontStretches.ExtraExpanded;
            if (name == "UltraExpanded")
                return FontStretches.UltraExpanded;
            return defaultStretch;
        }
    }
}
