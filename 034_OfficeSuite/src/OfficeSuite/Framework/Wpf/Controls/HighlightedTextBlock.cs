/*
 * A TextBlock that shows TextSource, drawing the ranges listed in the inherited HighlightMatches
 * value as separate runs styled by the highlight brushes and font weight. A change to TextSource
 * or HighlightMatches rebuilds the inlines, but only when there are no matches or the matches were
 * made for this exact text. Text is written only inside UpdateInlines, which raises
 * textUpdateCount around the write so the Text change callback knows the change is internal; any
 * other write to Text throws.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Interop;

namespace OfficeSuite.Framework.Wpf.Controls
{
    public class HighlightedTextBlock : TextBlock
    {
        public static readonly DependencyProperty TextSourceProperty;
        public static readonly DependencyProperty HighlightMatchesProperty;
        public static readonly DependencyProperty HighlightBackgroundProperty;
        public static readonly DependencyProperty HighlightForegroundProperty;
        public static readonly DependencyProperty HighlightFontWeightProperty;

        static HighlightedTextBlock()
        {
            TextSourceProperty = DependencyProperty.Register(
                "TextSource",
                typeof(string),
                typeof(HighlightedTextBlock),
                new FrameworkPropertyMetadata(null, OnInlinesInvalidated));

            // Attached and inherited, so one value set on a container reaches every highlighted
            // block inside it, and each change rebuilds the inlines through OnInlinesInvalidated.
            HighlightMatchesProperty = DependencyProperty.RegisterAttached(
                "HighlightMatches",
                typeof(HighlightMatches),
                typeof(HighlightedTextBlock),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.Inherits,
                    OnInlinesInvalidated));

            HighlightBackgroundProperty = DependencyProperty.Register(
                "HighlightBackground",
                typeof(Brush),
                typeof(HighlightedTextBlock));

            HighlightForegroundProperty = DependencyProperty.Register(
                "HighlightForeground",
                typeof(Brush),
                typeof(HighlightedTextBlock));

            HighlightFontWeightProperty = DependencyProperty.Register(
                "HighlightFontWeight",
                typeof(FontWeight),
                typeof(HighlightedTextBlock),
                new FrameworkPropertyMetadata(FontWeights.Normal));

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(HighlightedTextBlock),
                new FrameworkPropertyMetadata(typeof(HighlightedTextBlock)));

            // Adds a Text change callback for this type so direct writes can be rejected, while
            // TextBlock's own handling of Text still applies.
            TextProperty.OverrideMetadata(
                typeof(HighlightedTextBlock),
                new FrameworkPropertyMetadata(OnTextChanged));
        }

        public string TextSource
        {
            get => (string)GetValue(TextSourceProperty);
            set => SetValue(TextSourceProperty, value);
        }

        public static HighlightMatches GetHighlightMatches(UIElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            return (HighlightMatches)element.GetValue(HighlightMatchesProperty);
        }

        public static void SetHighlightMatches(UIElement element, HighlightMatches value)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            element.SetValue(HighlightMatchesProperty, value);
        }

        public Brush HighlightBackground
        {
            get => (Brush)GetValue(HighlightBackgroundProperty);
            set => SetValue(HighlightBackgroundProperty, value);
        }

        public Brush HighlightForeground
        {
            get => (Brush)GetValue(HighlightForegroundProperty);
            set => SetValue(HighlightForegroundProperty, value);
        }

        public FontWeight HighlightFontWeight
        {
            get => (FontWeight)GetValue(HighlightFontWeightProperty);
            set => SetValue(HighlightFontWeightProperty, value);
        }

        private static void OnTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // textUpdateCount is zero only outside UpdateInlines, so a zero count means the write
            // came from elsewhere.
            if (obj is HighlightedTextBlock { textUpdateCount: 0 })
            {
                throw new NotSupportedException(
                    "Setting HighlightTextBlock.Text directly is not supported.  Instead, use HighlightTextBlock.TextSource");
            }
        }

        private static void OnInlinesInvalidated(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not HighlightedTextBlock highlightedTextBlock)
            {
                return;
            }

            HighlightMatches? highlightMatches = GetHighlightMatches(highlightedTextBlock);
            // Skips the rebuild when the matches were computed for a different string, such as
            // while TextSource and HighlightMatches are updated one after the other, because their
            // indices would not line up with this text.
            if (highlightMatches == null || highlightMatches.HighlightedText == highlightedTextBlock.TextSource)
            {
                highlightedTextBlock.UpdateInlines();
            }
        }

        private void UpdateInlines()
        {
            textUpdateCount++;

            try
            {
                string? text = TextSource;
                InlineCollection inlines = Inlines;

                HighlightMatches? highlightMatches = GetHighlightMatches(this);
                // With no text or no matches, the block shows the plain text. Text is set after
                // the inlines are cleared, so that text becomes the content.
                if (text is null || highlightMatches is null || highlightMatches.Collection is null ||
                    highlightMatches.Collection.Count == 0)
                {
                    inlines.Clear();
                    Text = text;
                    return;
                }

                // Text is set before the inlines are cleared and rebuilt, so Text holds the whole
                // string while the runs below replace what is displayed.
                Text = text;
                inlines.Clear();
                int currentStartIndex = 0;
                // Matches must come in ascending Index order and lie inside text. Each match adds
                // a plain run for the gap since the previous match, then a highlighted run.
                // Example: "hello world" with a match at 6, length 5, gives "hello " plain and
                // "world" highlighted. currentStartIndex then becomes 11, the text's length, so no
                // trailing run is added.
                foreach (Match highlightMatch in highlightMatches.Collection)
                {
                    if (currentStartIndex < highlightMatch.Index)
                    {
                        inlines.Add(new Run { Text = text.Substring(currentStartIndex, highlightMatch.Index - currentStartIndex) });
                    }

                    var highlightedRun = new Run();
                    highlightedRun.Text = text.Substring(highlightMatch.Index, highlightMatch.Length);
                    // Binding to this block's properties lets later brush or weight changes
                    // restyle the existing runs without a rebuild.
                    highlightedRun.SetBinding(TextElement.BackgroundProperty,
                        new Binding { Source = this, Path = new PropertyPath(HighlightBackgroundProperty) });
                    highlightedRun.SetBinding(TextElement.ForegroundProperty,
                        new Binding { Source = this, Path = new PropertyPath(HighlightForegroundProperty) });
                    highlightedRun.SetBinding(TextElement.FontWeightProperty,
                        new Binding { Source = this, Path = new PropertyPath(HighlightFontWeightProperty) });

                    inlines.Add(highlightedRun);

                    currentStartIndex = highlightMatch.Index + highlightMatch.Length;
                }

                if (currentStartIndex >= text.Length)
                {
                    return;
                }

                inlines.Add(new Run { Text = text.Substring(currentStartIndex, text.Length - currentStartIndex) });
            }
            finally
            {
                // Runs in finally, so an exception while building still restores the count and
                // later direct writes are still rejected.
                textUpdateCount--;
            }
        }

        private DateTime lastMatchesSet = DateTime.MinValue;
        private int textUpdateCount;

        /// <summary>
        /// Searches for highlightText in text from startAt onward with the current culture. The
        /// search ignores nonspacing marks such as accents and, unless matchCase is set, letter
        /// case.
        /// </summary>
        private StringNativeMethods.FindNLSStringResult? FindHighlightRange(string text, int startAt,
            string highlightText, bool matchCase)
        {
            StringNativeMethods.FindNLSStringFlags flags = StringNativeMethods.FindNLSStringFlags.FIND_FROMSTART
                                                           | StringNativeMethods.FindNLSStringFlags.NORM_IGNORENONSPACE;

            if (!matchCase)
            {
                flags = flags | StringNativeMethods.FindNLSStringFlags.NORM_IGNORECASE;
            }

            return StringNativeMethods.FindNLSStringEx(CultureInfo.CurrentCulture, flags, text, startAt,
                highlightText);
        }
    }
}
