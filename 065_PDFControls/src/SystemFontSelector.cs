/*
 * Chooses an installed WPF GlyphTypeface for drawing PDF text, from a font descriptor, an optional
 * CID collection name and an optional rich-text style. At type load it maps PostScript names to
 * installed font files, and the static constructor keeps only the Unicode fallback families that
 * resolve on this machine. SelectFont with a fallback count above zero returns one of those
 * fallbacks by position. With zero it tries an exact PostScript match, then the requested families
 * with generic and common-name aliases, then a family chosen from descriptor flags or the CID
 * collection, and finally Arial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;

namespace PDF.Controls
{
    public static partial class SystemFontSelector
    {
        #region Data Members

        // Default mapping of PDF Base 14 names to installed fonts.
        private static readonly string FixedPitchSystemFontName = "Courier New";
        private static readonly string SerifSystemFontName = "Times New Roman";
        private static readonly string SansSerifSystemFontName = "Arial";
        private static readonly string SymbolSystemFontName = "Segoe UI Symbol";

        // A map from PostScript names to font Uri's
        private static Dictionary<string, Uri> mPostscriptNameMap = LoadPostscriptNames();

        // List of fallback fonts for Unicode
        private static List<string> mFallbackFamilies;

        #endregion

        #region Constructor

        /// <summary>
        /// Static field initializers run before this body, so mPostscriptNameMap is already filled
        /// here. Candidates are tried in order, and only those resolving to a normal-style face are
        /// kept. Positions in mFallbackFamilies therefore shift when one is missing: without MS
        /// Gothic, index 1 is Malgun Gothic.
        /// </summary>
        static SystemFontSelector()
        {
            // Create a list of fallback fonts
            mFallbackFamilies = new List<string>();
            string[] fallbackFonts =
            {
                "Tahoma", // Indic, Hebrew, Greek
				"MS Gothic", // Japanese
				"Malgun Gothic", // Korean
				"Microsoft YaHei", // Simplified Chinese
				"Microsoft JhengHei", // Traditional Chinese
				"Nirmala UI",
                "Segoe UI Emoji",
                SymbolSystemFontName,
            };

            FontFamily family;
            GlyphTypeface gt;

            foreach (string name in fallbackFonts)
            {
                family = new FontFamily(name);
                var typeface = new Typeface(family, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

                if (typeface.TryGetGlyphTypeface(out gt))
                    mFallbackFamilies.Add(name);
            }
        }

        /// <summary>
        /// Builds the PostScript-name map once per process from Fonts.SystemTypefaces.
        /// </summary>
        private static Dictionary<string, Uri> LoadPostscriptNames()
        {
            SortedSet<string> paths = new SortedSet<string>();
            Dictionary<string, Uri> names = new Dictionary<string, Uri>();

            foreach (Typeface typeface in Fonts.SystemTypefaces)
            {
                // Simulated bold or oblique typefaces reuse another face's file, so skipping them
                // leaves one entry per real face.
                if (typeface.IsBoldSimulated || typeface.IsObliqueSimulated)
                    continue;

                GlyphTypeface gt;
                if (!typeface.TryGetGlyphTypeface(out gt))
                    continue;

                Uri uri = gt.FontUri;
                // Several typefaces can point at the same file and face index; the Uri string set
                // makes each one be read only once. The Uri is recorded before the read, so a file
                // that fails is not retried.
                if (paths.Contains(uri.ToString()))
                    continue;

                paths.Add(uri.ToString());

                // Dictionary.Add throws on a repeated name, so the first file found with a given
                // PostScript name wins. That exception and any failure to read the name are
                // swallowed, and the file is left out.
                try
                {
                    string name = PDF.Utils.GetFontPostscriptName(uri.LocalPath, GetFaceIndex(uri));
                    names.Add(name, uri);
                }
                catch (Exception) { }
            }

            return names;
        }

        /// <summary>
        /// Reads the face index of a font collection from the Uri fragment: a Uri ending in #2
        /// gives 2. An empty fragment or a lone # gives 0, and text that does not parse leaves
        /// TryParse's result of 0.
        /// </summary>
        public static int GetFaceIndex(Uri fontUri)
        {
            int index = 0;

            /* Check the Uri for additional information that might have been captured from
               the CFF FontSet */

            if (fontUri.Fragment.Length > 1) 
                int.TryParse(fontUri.Fragment.Substring(1), out index);

            // Negative indices fall back to the first face.
            if (index >= 0)
                return index;
            else
                return 0;
        }

        /// <summary>
        /// Exact, case-sensitive lookup; a null or unknown name gives null, so the caller goes on
        /// to family matching.
        /// </summary>
        private static Uri SelectPostscriptFont(string name)
        {
            Uri uri;

            // Check if an installed font has this postscript name

            if (name != null && mPostscriptNameMap.TryGetValue(name, out uri))
                return uri;

            // No match
            return null;
        }
        #endregion

        /// <summary>
        /// fallbacks counts from 1 into mFallbackFamilies: 0 means normal selection, 1 the first
        /// installed fallback, 2 the second. Past the end it returns null. Fallbacks ignore the
        /// descriptor and style and always use normal style, weight and stretch.
        /// </summary>
        public static GlyphTypeface SelectFont(PDF.FontDescriptor descriptor, string cidFontCollection, int fallbacks, PDF.RichTextStyle style)
        {
            if (fallbacks > 0)
            {
                fallbacks--;

                // Fallback must always be an explicit typeface.
                if (fallbacks >= mFallbackFamilies.Count)
                    return null;

                GlyphTypeface gt;

                FontFamily family = new FontFamily(mFallbackFamilies[fallbacks]);
                if (!new Typeface(family, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal).TryGetGlyphTypeface(out gt))
                    return null;

                return gt;
            }

            return SelectFont(descriptor, cidFontCollection, style);
        }

        /// <summary>
        /// Never returns null: it ends either with a typeface or with an exception when even plain
        /// Arial cannot be resolved.
        /// </summary>
        private static GlyphTypeface SelectFont(PDF.FontDescriptor descriptor, string cidFontCollection, PDF.RichTextStyle style)
        {
            bool needFieldFonts = style != null && style.FontFamilies.Count > 0;
            // Any explicit family, weight, style or stretch in the style would be ignored by an
            // exact PostScript match, so that shortcut is skipped.
            bool checkFieldStyles = style != null && (needFieldFonts || style.ContainsFontWeight || style.ContainsFontStyle || style.ContainsFontStretch);

            // Check font by Postscript name
            if (!checkFieldStyles)
            {
                Uri uri = SelectPostscriptFont(descriptor?.FontName);
                if (uri != null)
                    return new GlyphTypeface(uri);
            }

            // Emulate Font Style
            FontWeight fweight = FontWeights.Normal;
            FontStretch fstretch = FontStretches.Normal;
            FontStyle fstyle = FontStyles.Normal;

            // Font Family
            string fallbackFamily = SansSerifSystemFontName;
            string descriptorFamily = descriptor?.FontFamily;
            if (descriptor != null)
            {
                if ((descriptor.Flags & PDF.FontFlags.Serif) != 0)
                    fallbackFamily = SerifSystemFontName;

                // Tested after Serif, so a descriptor flagged both serif and fixed pitch falls
                // back to Courier New.
                if ((descriptor.Flags & PDF.FontFlags.FixedPitch) != 0)
                    fallbackFamily = FixedPitchSystemFontName;
            }

            // Italic / Oblique
            if (descriptor != null)
                if ((descriptor.Flags & PDF.FontFlags.Italic) != 0)
                    fstyle = FontStyles.Italic;

            // Font Weight
            if (descriptor != null && descriptor.FontWeight.HasValue)
                fweight = FontWeight.FromOpenTypeWeight((int)(descriptor).FontWeight.Value);

            // Font Stretch
            if (descriptor != null && descriptor.FontStretch.HasValue)
                fstretch = Host.FontStretchFromPercentage(descriptor.FontStretch.Value);

            // Symbol / ZapfDingbats

            string fontName = descriptor?.FontName;
            // For these two names the descriptor's family is cleared, so only the symbol fallback
            // is tried. This does not apply when the style supplies its own families or a CID
            // collection replaces the fallback below.
            if (fontName == "Symbol" || fontName == "ZapfDingbats")
            {
                fallbackFamily = SymbolSystemFontName;
                descriptorFamily = null;
            }

            // Text Field Style

            if (style != null)
            {
                // Style values are applied after the descriptor's, so they override it.
                if (style.ContainsFontStretch)
                    fstretch = Host.FontStretchFromPercentage(style.FontStretch);

                if (style.ContainsFontWeight)
                    fweight = FontWeight.FromOpenTypeWeight(style.FontWeight);

                if (style.ContainsFontStyle)
                    fstyle = (style.FontStyle == PDF.FontStyle.Italic) ?
                        FontStyles.Italic : FontStyles.Normal;
            }

            // CID Font Collections

            if (!string.IsNullOrEmpty(cidFontCollection))
            {
                // Known CID collections replace the fallback with a font for their script, even
                // over the Symbol choice above. Unknown names leave it unchanged.
                if ("Adobe-GB1" == cidFontCollection)
                    fallbackFamily = "Microsoft YaHei";   // Simplified Chinese
                else if ("Adobe-CNS1" == cidFontCollection)
                    fallbackFamily = "Microsoft JhengHei";   // Traditional Chinese
                else if ("Adobe-Japan1" == cidFontCollection)
                    fallbackFamily = "MS Gothic";   // Japanese
                else if ("Adobe-Korea1" == cidFontCollection)
                    fallbackFamily = "Malgun Gothic";   // Korean
            }

            // Style families, when given, replace the descriptor family entirely. With neither,
            // the loop is skipped and only the fallbacks below are tried.
            IReadOnlyList<string> fontFamilies = (needFieldFonts) ?
                style.FontFamilies :
                (string.IsNullOrEmpty(descriptorFamily) ? (Array.Empty<string>()) : ([descriptorFamily]));

            // Attempt to find the specified typeface, mapping generic family declarations to installed fonts
            foreach (string fieldFamily in fontFamilies)
            {
                if (string.IsNullOrEmpty(fieldFamily))
                    continue;

                string familyName = MapGenericFontFamily(fieldFamily);

                GlyphTypeface gt;
                if (TryGetGlyphTypeface(familyName, fstyle, fweight, fstretch, out gt))
                    return gt;

                // MapGenericFontFamily returns its argument unchanged unless it mapped a generic
                // name. An ordinal difference therefore means a generic name was already tried,
                // and alias mapping is skipped.
                if (!string.Equals(familyName, fieldFamily, StringComparison.Ordinal))
                    continue;

                // Map common font names to fonts shipped with Windows
                var windowsFamily = MapWindowsFallbackFontFamily(fieldFamily);

                if (windowsFamily != null && TryGetGlyphTypeface(windowsFamily, fstyle, fweight, fstretch, out gt))
                    return gt;
            }

            // Last resorts in order: the flag- or CID-based family with the requested look, Arial
            // with that look, then plain Arial.
            if (TryGetGlyphTypeface(fallbackFamily, fstyle, fweight, fstretch, out var fallbackTypeface))
                return fallbackTypeface;

            if (TryGetGlyphTypeface(SansSerifSystemFontName, fstyle, fweight, fstretch, out fallbackTypeface))
                return fallbackTypeface;

            if (TryGetGlyphTypeface(SansSerifSystemFontName, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal, out fallbackTypeface))
                return fallbackTypeface;

            throw new Exception("Unexpected");
        }

        /// <summary>
        /// Maps the CSS generic family keywords, compared case-insensitively, to installed Windows
        /// families; any other name is returned as the same string.
        /// </summary>
        private static string MapGenericFontFamily(string family)
        {
            if (string.Equals(family, "serif", StringComparison.OrdinalIgnoreCase))
                return SerifSystemFontName;

            if (string.Equals(family, "sans-serif", StringComparison.OrdinalIgnoreCase))
                return SansSerifSystemFontName;

            if (string.Equals(family, "monospace", StringComparison.OrdinalIgnoreCase))
                return FixedPitchSystemFontName;

            if (string.Equals(family, "cursive", StringComparison.OrdinalIgnoreCase))
                return "Segoe Script";

            return family;
        }

        /// <summary>
        /// Maps a few space-free family names to the Windows font of the same kind; returns null
        /// when there is no alias, which the caller treats as no further attempt.
        /// </summary>
        private static string MapWindowsFallbackFontFamily(string family)
        {
            if (string.Equals(family, "Times", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(family, "TimesNewRoman", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(family, "MinionPro", StringComparison.OrdinalIgnoreCase))
                return SerifSystemFontName;

            if (string.Equals(family, "Courier", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(family, "CourierNew", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(family, "CourierStd", StringComparison.OrdinalIgnoreCase))
                return FixedPitchSystemFontName;

            if (string.Equals(family, "MyriadPro", StringComparison.OrdinalIgnoreCase))
                return SansSerifSystemFontName;

            return null;
        }

        /// <summary>
        /// Returns false when WPF cannot resolve the family with this style, weight and stretch to
        /// a physical face.
        /// </summary>
        private static bool TryGetGlyphTypeface(
            string family,
            FontStyle fontStyle,
            FontWeight fontWeight,
            FontStretch fontStretch,
            out GlyphTypeface glyphTypeface)
        {
            var typeface = new Typeface(new FontFamily(family), fontStyle, fontWeight, fontStretch);
            return typeface.TryGetGlyphTypeface(out glyphTypeface);
        }
    }
}
