#nullable disable
using System.Linq;
using System.Windows;
using MiraLor;
using MiraLor.Controls;

namespace TextEditing
{
    /// <summary>
    /// Base class for bullet scheme entries hosted inside a thumbnail list. Produces an
    /// automation id ("RomanSchemeItem" etc.) from the scheme value.
    /// </summary>
    public class BaseBulletInfo<T> : ThumbnailInfoViewModel<T> where T : struct
    {
        public string TT
        {
            get; set;
        }
        public string TD
        {
            get; set;
        }

        public BaseBulletInfo(T scheme, System.Windows.Media.ImageSource image = null, string tt = null, string td = null)
        {
            ItemID = scheme;
            AutomationId = ComposeIdentity(scheme);
            Image = image;
            TT = tt;
            TD = td;
        }

        private static string ComposeIdentity(T scheme)
        {
            string raw = scheme.ToString() ?? string.Empty;
            // Uppercase the first character of each '_'-separated segment and concatenate
            // the segments.
            string pascal = string.Concat(raw.Split(new[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries)
                                              .Select(part =>
                                              {
                                                  // RemoveEmptyEntries guarantees every part has at
                                                  // least one character, so indexing part[0] cannot
                                                  // fail.
                                                  char c0 = char.ToUpperInvariant(part[0]);
                                                  return c0 + (part.Length > 1 ? part.Substring(1) : string.Empty);
                                              }));

            // A result in all capitals collapses to one leading capital, so "ROMAN_UPPER" becomes
            // "ROMANUPPER", then "Romanupper". A single-character result is left unchanged.
            if (pascal.Length > 1 && pascal.ToUpperInvariant() == pascal)
            {
                // All-caps result (e.g. "ROMAN") -> "Roman"
                pascal = char.ToUpperInvariant(pascal[0]) + pascal.Substring(1).ToLowerInvariant();
            }

            return pascal + "SchemeItem";
        }

        /// <summary>
        /// Equality uses only the scheme. Image and tooltip texts are ignored, and any object that
        /// is not a BaseBulletInfo&lt;T&gt; compares against null.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this.ItemID.Equals((obj as BaseBulletInfo<T>)?.ItemID);
        }

        /// <summary>
        /// The hash uses the same scheme value as Equals, so equal entries hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ItemID.GetHashCode();
        }
    }
}
