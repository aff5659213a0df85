using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace PDF.Controls.Editing
{
    using Point = System.Windows.Point;
    using FontStyle = System.Windows.FontStyle;

    /// <summary>
    /// The editor of a text block of the page content: the format of its text (the selected range
    /// while its content is edited, else the whole block), pasting into it, sub- and superscript;
    /// and the caret helpers that the annotations' text editors (TextEditorBase) share with it.
    /// </summary>
    public class TextBlockEditor : SingleElementEditor, INotifyPropertyChanged
    {
        /// <summary>The shifts of the baseline, as parts of the font size, of subscript and superscript.</summary>
        private const double SubscriptShift = -0.2, SuperscriptShift = 0.5;

        private Typeface mTypeface;
        private double mFontSize;
        private Color mColor;
        private PDF.TextAlign mTextAlign;
        private double mLineHeight, mBottomMargin, mCharSpacing, mHorizontalTextScaling = 100;
        private double mBaselineShift;
        private bool mEditingContent;
        private int mSelectionStart, mSelectionLength;

        internal TextBlockEditor(PageEditorView view, VariableTextBlock block, RichTextStyle style) : base(view, block)
        {
            mTypeface = new Typeface(new FontFamily(style.FontFamily), style.FontStyle == PDF.FontStyle.Italic ? FontStyles.Italic : FontStyles.Normal,
                FontWeight.FromOpenTypeWeight(style.FontWeight), FontStretches.Normal);
            mFontSize = style.FontSize;
            var color = style.Color;
            mColor = Color.FromRgb(color.R, color.G, color.B);
            mTextAlign = style.TextAlign;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>A part of the selected text's format changed (the property's name), or UpdateStyle reports them all.</summary>
        public event PropertyChangedEventHandler SelectionFormatted;

        public FontFamily FontFamily => mTypeface.FontFamily;

        /// <summary>The colour of the selected text.</summary>
        public Color Color
        {
            get { return mColor; }
            set
            {
                using (var style = new RichTextStyle { Color = new Rgb(value.R, value.G, value.B) })
                    Format(style);
                mColor = value;
                OnSelectionFormatted(nameof(Color));
            }
        }

        /// <summary>The font size of the selected text, in points.</summary>
        public double TextSize
        {
            get { return mFontSize; }
            set
            {
                using (var style = new RichTextStyle { FontSize = value })
                    Format(style);
                mFontSize = value;
                OnSelectionFormatted(nameof(TextSize));
            }
        }

        public PDF.TextAlign TextAlign
        {
            get { return mTextAlign; }
            set
            {
                using (var style = new RichTextStyle { TextAlign = value })
                    Format(style);
                mTextAlign = value;
                OnSelectionFormatted(nameof(TextAlign));
            }
        }

        public double LineHeight
        {
            get { return mLineHeight; }
            set
            {
                using (var style = new RichTextStyle { LineHeight = value })
                    Format(style);
                mLineHeight = value;
                OnSelectionFormatted(nameof(LineHeight));
            }
        }

        /// <summary>The space below the selected paragraphs, in points.</summary>
        public double BottomMargin
        {
            get { return mBottomMargin; }
            set
            {
                using (var style = new RichTextStyle { MarginBottom = value })
                    Format(style);
                mBottomMargin = value;
                OnSelectionFormatted(nameof(BottomMargin));
            }
        }

        /// <summary>The space between the selected characters, in points.</summary>
        public double CharSpacing
        {
            get { return mCharSpacing; }
            set
            {
                using (var style = new RichTextStyle { LetterSpacing = value })
                    Format(style);
                mCharSpacing = value;
                OnSelectionFormatted(nameof(CharSpacing));
            }
        }

        /// <summary>The width of the selected characters, in percent of their font's.</summary>
        public double HorizontalTextScaling
        {
            get { return mHorizontalTextScaling; }
            set
            {
                using (var style = new RichTextStyle { XfaFontHorizontalScale = value })
                    Format(style);
                mHorizontalTextScaling = value;
                OnSelectionFormatted(nameof(HorizontalTextScaling));
            }
        }

        /// <summary>Reports each part of the selected text's format (SelectionFormatted), for a view to show them.</summary>
        public void UpdateStyle()
        {
            foreach (var name in new[] { nameof(FontFamily), nameof(Color), nameof(TextSize), nameof(TextAlign), nameof(LineHeight), nameof(BottomMargin), nameof(CharSpacing), nameof(HorizontalTextScaling) })
                OnSelectionFormatted(name);
        }

        private VariableTextBlock TextBlock => (VariableTextBlock)LayoutElement;

        /// <summary>Whether the text of the block is being edited (typing goes into it), not the block as a whole.</summary>
        public bool EditingContent
        {
            get { return mEditingContent; }
            set
            {
                if (mEditingContent == value)
                    return;
                mEditingContent = value;
                OnPropertyChanged(nameof(EditingContent));
            }
        }

        /// <summary>The font of the text that the editor formats.</summary>
        public Typeface Typeface => mTypeface;

        /// <summary>
        /// Gives the selected text (the whole block unless its content is edited) the font parts
        /// that are given; the others stay.
        /// </summary>
        public void FormatSelection(FontFamily fontFamily = null, FontStyle? fontStyle = null, FontWeight? fontWeight = null, FontStretch? fontStretch = null)
        {
            using (var style = new RichTextStyle())
            {
                if (fontFamily != null)
                    style.FontFamily = fontFamily.Source;
                if (fontStyle.HasValue)
                    style.FontStyle = fontStyle.Value == FontStyles.Italic ? PDF.FontStyle.Italic : PDF.FontStyle.Normal;
                if (fontWeight.HasValue)
                    style.FontWeight = fontWeight.Value.ToOpenTypeWeight();
                if (fontStretch.HasValue)
                    style.FontStretch = Host.FontStretchToPercentage(fontStretch.Value);
                Format(style);
            }

            mTypeface = new Typeface(fontFamily ?? mTypeface.FontFamily, fontStyle ?? mTypeface.Style, fontWeight ?? mTypeface.Weight, fontStretch ?? mTypeface.Stretch);
            OnPropertyChanged(nameof(Typeface));
            OnSelectionFormatted(nameof(FontFamily));
        }

        /// <summary>Lowers the selected text below the baseline, or puts subscript text back on it.</summary>
        public void ToggleSubscript() => ToggleBaselineShift(SubscriptShift);

        /// <summary>Raises the selected text above the baseline, or puts superscript text back on it.</summary>
        public void ToggleSuperscript() => ToggleBaselineShift(SuperscriptShift);

        private void ToggleBaselineShift(double shift)
        {
            mBaselineShift = mBaselineShift == shift ? 0 : shift;
            using (var style = new RichTextStyle { VerticalAlign = mBaselineShift * mFontSize })
            {
                Format(style);
            }
        }

        /// <summary>Pastes the clipboard (its HTML as rich text, else its text) in place of the selection.</summary>
        public void Paste()
        {
            HtmlClipboardHelper.Paste(this, IsReadOnly);
        }

        public override void PastePlainText()
        {
            ReplaceSelection(Clipboard.GetText());
        }

        /// <summary>Puts text in place of the selection; the caret goes after it.</summary>
        public void ReplaceSelection(string text)
        {
            GetSelection(out int offset, out int length);
            SetCaret(TextBlock.Replace(offset, length, text));
        }

        /// <summary>Puts the rich text of html in place of the selection; the caret goes after it.</summary>
        public void ReplaceSelectionHtml(string html, string plainText)
        {
            GetSelection(out int offset, out int length);
            using (var richText = RichTextElement.FromHtml(html))
            {
                SetCaret(TextBlock.Replace(offset, length, richText));
            }
        }

        private void GetSelection(out int offset, out int length)
        {
            offset = EditingContent ? mSelectionStart : 0;
            length = EditingContent ? mSelectionLength : TextBlock.ContentLength;
        }

        private void Format(RichTextStyle style)
        {
            GetSelection(out int offset, out int length);
            TextBlock.Format(offset, length, style);
            View.Layout.SaveChanges();
            UpdateView();
        }

        private void SetCaret(int offset)
        {
            mSelectionStart = offset;
            mSelectionLength = 0;
            View.Layout.SaveChanges();
            UpdateView();
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnSelectionFormatted(string propertyName)
        {
            SelectionFormatted?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>The blinking of caret: its opacity goes off and on every half second, until the storyboard is removed.</summary>
        public static Storyboard CreateCaretStorybord(Line caret)
        {
            var blink = new DoubleAnimationUsingKeyFrames { RepeatBehavior = RepeatBehavior.Forever, Duration = TimeSpan.FromSeconds(1) };
            blink.KeyFrames.Add(new DiscreteDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.Zero)));
            blink.KeyFrames.Add(new DiscreteDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))));
            Storyboard.SetTarget(blink, caret);
            Storyboard.SetTargetProperty(blink, new PropertyPath(UIElement.OpacityProperty));
            var storyboard = new Storyboard();
            storyboard.Children.Add(blink);
            return storyboard;
        }

        /// <summary>
        /// The brush of a caret from top to bottom (points of owner): the owner's foreground where
        /// it has one, else black.
        /// </summary>
        public static Brush CreateCaretBrush(FrameworkElement owner, Point top, Point bottom)
        {
            return owner.GetValue(System.Windows.Controls.Control.ForegroundProperty) as Brush ?? Brushes.Black;
        }
    }
}
