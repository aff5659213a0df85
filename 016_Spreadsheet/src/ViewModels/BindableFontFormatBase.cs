/*
 * Wraps an ExcelLibInterop.Font whose fields are nullable and exposes them to bindings as plain
 * values, with fallbacks such as false, 0, size 11 and no vertical alignment. Most setters write
 * only on a real change, call the virtual OnInternalDataChanged hook, and then raise
 * PropertyChanged for the property and any companion that derives from it. The class also keeps
 * list state for pickers: sorted installed font names, a fixed list of sizes, and the current
 * indexes into both. Assigning a whole Font through Data goes to Set, which swaps the held font,
 * recomputes both indexes and raises only the names whose values differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ExcelLibInterop;
using Spreadsheet.Utils;
using FontFamily = System.Windows.Media.FontFamily;
using Fonts = System.Windows.Media.Fonts;
using Color = System.Windows.Media.Color;

namespace Spreadsheet.ViewModels;

public class BindableFontFormatBase : IFontFormat, INotifyPropertyChanged
{
    /// <summary>
    /// Held font whose nullable fields mean "not set". Property setters change it in place, while
    /// Set replaces it as a whole.
    /// </summary>
    protected ExcelLibInterop.Font data = new ExcelLibInterop.Font();
    public event PropertyChangedEventHandler PropertyChanged;

    public bool Bold
    {
        get => data.Bold ?? false;
        set
        {
            // The stored value is bool? while value is bool, so an unset field counts as different
            // and gets written even when value is false.
            if (data.Bold != value)
            {
                data.Bold = value;
                OnInternalDataChanged();
                OnPropertyChanged("Bold");
            }
        }
    }

    public byte CharSet
    {
        get => data.Charset ?? 0;
        set
        {
            if (data.Charset != value)
            {
                data.Charset = value;
                OnInternalDataChanged();
                OnPropertyChanged("CharSet");
            }
        }
    }

    public Color Color
    {
        // Reading Value requires Color to be set, otherwise Nullable throws
        // InvalidOperationException; ColorOrDefault is the reading that falls back instead.
        get => data.Color.Value;
        set
        {
            if (data.Color != value)
            {
                data.Color = value;
                OnInternalDataChanged();
                OnPropertyChanged("Color");
                // ColorOrDefault derives from the same field, so it is raised alongside Color.
                OnPropertyChanged("ColorOrDefault");
            }
        }
    }

    /// <summary>
    /// The fallback comes from application resources under this key, and the cast requires that
    /// entry to hold a Color.
    /// </summary>
    public Color ColorOrDefault => data.Color ?? (Color)Application.Current.Resources["InvariantDefaultLibraryFontColor"];

    public byte ColorIndex
    {
        get => data.ColorIndex ?? 0;
        set
        {
            if (data.ColorIndex != value)
            {
                data.ColorIndex = value;
                OnInternalDataChanged();
                OnPropertyChanged("ColorIndex");
            }
        }
    }

    public EFontUnderline UnderlineKind
    {
        get => data.UnderlineKind ?? 0;
        set
        {
            if (data.UnderlineKind != value)
            {
                data.UnderlineKind = value;
                OnInternalDataChanged();
                OnPropertyChanged("UnderlineKind");
                OnPropertyChanged("UnderlineKindIndex");
            }
        }
    }

    /// <summary>
    /// Integer view of UnderlineKind backed by the same field. Both setters raise both names, so
    /// bindings on either one refresh.
    /// </summary>
    public int UnderlineKindIndex
    {
        get => (int)(data.UnderlineKind ?? 0);
        set
        {
            // The comparison uses int?, so writing 0 while the field is unset still counts as a
            // change and stores the enum's zero value.
            if ((int?)data.UnderlineKind != value)
            {
                data.UnderlineKind = (EFontUnderline)value;
                OnInternalDataChanged();
                OnPropertyChanged("UnderlineKind");
                OnPropertyChanged("UnderlineKindIndex");
            }
        }
    }

    public bool DoubleUnderline
    {
        get => data.DoubleUnderline ?? false;
        set
        {
            if (data.DoubleUnderline != value)
            {
                data.DoubleUnderline = value;
                OnInternalDataChanged();
                OnPropertyChanged("DoubleUnderline");
            }
        }
    }

    public string FontName
    {
        get => data.Name;
        set
        {
            // A null name is ignored and leaves the current name in place.
            if (data.Name != value &&
                value != null)
            {
                data.Name = value;
                OnInternalDataChanged();
                OnPropertyChanged("FontName");
                OnPropertyChanged("FontNameOrDefault");
            }
        }
    }

    /// <summary>
    /// Null and empty names both give "Calibri", so display code always has a family to show.
    /// </summary>
    public string FontNameOrDefault
    {
        get
        {
            if (!string.IsNullOrEmpty(FontName))
            {
                return FontName;
            }
            return "Calibri";
        }
    }
    private List<string> fontNames;

    /// <summary>
    /// Built on first read from Fonts.SystemFontFamilies and sorted with the default string
    /// comparer. It is then cached for the instance's lifetime, so fonts installed later do not
    /// appear.
    /// </summary>
    public List<string> FontNames
    {
        get
        {
            if (fontNames == null)
            {
                fontNames = new List<string>();
                foreach (FontFamily fs in Fonts.SystemFontFamilies)
                {
                    fontNames.Add(fs.Source); // Source is FontName.
                }
                fontNames.Sort();
            }
            return fontNames;
        }
    }

    private int currentFontIndex = 0;

    /// <summary>
    /// Index into FontNames, where a negative value means no entry. A non-negative value must be
    /// below FontNames.Count, because the setter looks the name up and routes it through FontName.
    /// </summary>
    public int CurrentFontIndex
    {
        get { return currentFontIndex; }
        set
        {
            if (currentFontIndex != value)
            {
                currentFontIndex = value;
                if (CurrentFontIndex >= 0)
                    FontName = FontNames[CurrentFontIndex];

                OnPropertyChanged("CurrentFontIndex");
            }
        }
    }

    public int CurrentFontStyleIndex
    {
        get
        {
            // Italic adds 1 and Bold adds 2, giving Regular 0, Italic 1, Bold 2 and BoldItalic 3.
            int index = 0;
            /* The ECMA-376-1 spec, secion 18.4.5 FntNameIndex, says:
             * 
             *    '0' (Regular)     Specifies that the font shall be regular. Calculated Value: False.
                    '1' (Italic) Specifies that the font shall be italic. Calculated Value: True.
                    '2' (Bold) Specifies that the font shall be bold. Calculated Value: True.
                    '3' (BoldItalic) Specifies that the font shall be bold and italic. Calculated Value: True.

             * So the order of Fond style properties in Combo Box: Regular, Italic, Bold, BoldItalic
             * However, CurrentFontStyleIndex is another entity */
            if (Italic)
                index += 1;
            if (Bold)
                index += 2;
            return index;
        }
        set
        {
            if (CurrentFontStyleIndex != value)
            {
                // Decodes the same bits. For 3, 3/2 is 1 so Bold is on and 3%2 is 1 so Italic is
                // on. For 2 only Bold is on. For 4, 4/2 is 2, so both end up off. The Bold and
                // Italic setters each call the hook already, so it runs once more here.
                Bold = (value / 2) == 1;
                Italic = (value % 2) == 1;
                OnInternalDataChanged();
                OnPropertyChanged("CurrentFontStyleIndex");
            }
        }
    }

    /// <summary>
    /// String form of the preset sizes. FontSizeIndex and Set both look sizes up in this list, so
    /// its order defines what the index means.
    /// </summary>
    private List<string> fontSizes = new List<string>() { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72" };

    public List<string> FontSizes
    {
        get { return fontSizes; }
    }

    /// <summary>
    /// Same presets as floats, in the same order as FontSizes.
    /// </summary>
    private List<float> fontSizesf = new List<float>() { 8f, 9f, 10f, 11f, 12f, 14f, 16f, 18f, 20f, 22f, 24f, 26f, 28f, 36f, 48f, 72f };

    public List<float> FontSizesF
    {
        get { return fontSizesf; }
    }

    public double FontSizeD
    {
        get { return data.Size ?? 11; }
        set
        {
            // Accepts only positive values that differ by less than 10000 from the current size
            // (11 when unset), and stores them rounded to whole points: 10.6 becomes 11, and
            // because Math.Round rounds halves to even, 10.5 becomes 10.
            if (value > 0 && Math.Abs((data.Size ?? 11) - value) < 10000)
            {
                data.Size = Math.Round(value);
                OnInternalDataChanged();

            }
            // These are raised even when the value is rejected, so bound controls re-read the
            // stored size.
            OnPropertyChanged("FontSize");
            OnPropertyChanged("FontSizeD");
            OnPropertyChanged("FontSizeRibbon");
        }
    }

    /// <summary>
    /// Second binding name for the same size; it reads and writes through FontSizeD.
    /// </summary>
    public double FontSizeRibbon
    {
        get { return FontSizeD; }
        set
        {
            FontSizeD = value;
        }
    }

    public string FontSize
    {
        // Formatted with the current culture; the setter compares against this text.
        get { return (data.Size ?? 11).ToString(); }
        set
        {
            var sz = data.Size ?? 11;
            // A value that matches the current text is ignored. Text is parsed with the current
            // culture, and only values above 1 are stored, unrounded, so "10.5" stays 10.5 here
            // while FontSizeD would store 10.
            if ((sz.ToString() != value) && double.TryParse(value, out double val))
            {
                if (val > 1)
                {
                    data.Size = val;
                    OnInternalDataChanged();
                    OnPropertyChanged("FontSize");
                    OnPropertyChanged("FontSizeD");
                }
            }
        }
    }

    private int fontSizeIndex = 0;

    /// <summary>
    /// Position in FontSizes, where -1 means no selection. Any other value picks a preset string
    /// and pushes it through the FontSize setter.
    /// </summary>
    public int FontSizeIndex
    {
        get { return fontSizeIndex; }
        set
        {
            if (fontSizeIndex != value)
            {
                fontSizeIndex = value;
                if (FontSizeIndex != -1)
                {
                    FontSize = FontSizes[FontSizeIndex];
                }

                OnPropertyChanged("FontSizeIndex");
            }
        }
    }

    public bool Italic
    {
        get => data.Italic ?? false;
        set
        {
            if (data.Italic != value)
            {
                data.Italic = value;
                OnInternalDataChanged();
                OnPropertyChanged("Italic");
            }
        }
    }

    public bool Outline
    {
        get => data.Outline ?? false;
        set
        {
            if (data.Outline != value)
            {
                data.Outline = value;
                OnInternalDataChanged();
                OnPropertyChanged("Outline");
            }
        }
    }

    public int Scheme
    {
        get => data.Scheme ?? 0;
        set
        {
            if (data.Scheme != value)
            {
                data.Scheme = value;
                OnInternalDataChanged();
                OnPropertyChanged("Scheme");
            }
        }
    }

    public bool Shadow
    {
        get => data.Shadow ?? false;
        set
        {
            if (data.Shadow != value)
            {
                data.Shadow = value;
                OnInternalDataChanged();
                OnPropertyChanged("Shadow");
            }
        }
    }

    public bool StrikeThrough
    {
        get => data.Strikethrough ?? false;
        set
        {
            if (data.Strikethrough != value)
            {
                data.Strikethrough = value;
                OnInternalDataChanged();
                OnPropertyChanged("StrikeThrough");
            }
        }
    }

    public bool Underline
    {
        get => data.Underline ?? false;
        set
        {
            if (data.Underline != value)
            {
                data.Underline = value;
                OnInternalDataChanged();
                OnPropertyChanged("Underline");
            }
        }
    }

    public EFontVertAlign VerticalAlign
    {
        get => data.VerticalAlign ?? EFontVertAlign.xlFontVertAlignNone;
        set
        {
            if (data.VerticalAlign != value)
            {
                data.VerticalAlign = value;
                OnInternalDataChanged();
                OnPropertyChanged("VerticalAlign");
            }
        }
    }

    /// <summary>
    /// Superscript and Subscript share the VerticalAlign field, so switching one on replaces the
    /// other, and switching either off resets to none.
    /// </summary>
    public bool Superscript
    {
        get => VerticalAlign == EFontVertAlign.xlFontVertAlignSuperscript;
        set
        {
            if (Superscript != value)
            {
                VerticalAlign = value ? EFontVertAlign.xlFontVertAlignSuperscript : EFontVertAlign.xlFontVertAlignNone;
                OnPropertyChanged("Superscript");
            }
        }
    }

    public bool Subscript
    {
        get => VerticalAlign == EFontVertAlign.xlFontVertAlignSubscript;
        set
        {
            if (Subscript != value)
            {
                VerticalAlign = value ? EFontVertAlign.xlFontVertAlignSubscript : EFontVertAlign.xlFontVertAlignNone;
                OnPropertyChanged("Subscript");
            }
        }
    }

    public int Weight
    {
        get => data.Weight ?? 0;
        set
        {
            if (data.Weight != value)
            {
                data.Weight = value;
                OnInternalDataChanged();
                OnPropertyChanged("Weight");
            }
        }
    }

    /// <summary>
    /// Use for setter purposes only.
    /// </summary>
    public Font Data { get => data; set => Set(value); }

    /// <summary>
    /// Every difference is measured against the old font before the field is replaced. The two
    /// indexes are written straight to their fields rather than through their setters, so FontName
    /// is not reassigned; a name or size missing from its list gives -1.
    /// </summary>
    protected void Set(Font dataToSet)
    {
        PropertyChangeTracker tracker = new PropertyChangeTracker();
        tracker.Track("FontName", data.Name != dataToSet.Name);
        tracker.Track("FontNameOrDefault", data.Name != dataToSet.Name);
        tracker.Track("FontSize", data.Size != dataToSet.Size);
        tracker.Track("FontSizeD", data.Size != dataToSet.Size);
        tracker.Track("Italic", data.Italic != dataToSet.Italic);
        tracker.Track("Bold", data.Bold != dataToSet.Bold);
        tracker.Track("Underline", data.Underline != dataToSet.Underline);
        tracker.Track("DoubleUnderline", data.DoubleUnderline != dataToSet.DoubleUnderline);
        tracker.Track("StrikeThrough", data.Strikethrough != dataToSet.Strikethrough);
        tracker.Track("Weight", data.Weight != dataToSet.Weight);
        tracker.Track("Color", data.Color != dataToSet.Color);
        tracker.Track("ColorIndex", data.ColorIndex != dataToSet.ColorIndex);
        tracker.Track("Scheme", data.Scheme != dataToSet.Scheme);
        tracker.Track("CharSet", data.Charset != dataToSet.Charset);
        tracker.Track("Outline", data.Outline != dataToSet.Outline);
        tracker.Track("Shadow", data.Shadow != dataToSet.Shadow);
        tracker.Track("VerticalAlign", data.VerticalAlign != dataToSet.VerticalAlign);
        tracker.Track("UnderlineKind", data.UnderlineKind != dataToSet.UnderlineKind);
        tracker.Track("CurrentFontIndex", CurrentFontIndex != FontNames.IndexOf(dataToSet.Name));
        this.currentFontIndex = FontNames.IndexOf(dataToSet.Name);
        tracker.Track("FontSizeIndex", this.fontSizeIndex != FontSizes.IndexOf(dataToSet.Size.ToString()));
        this.fontSizeIndex = FontSizes.IndexOf(dataToSet.Size.ToString());

        data = dataToSet;

        // Raised only after data is replaced, so handlers that read properties see the new font.
        // ColorOrDefault is raised every time whatever changed.
        foreach (var p in tracker.updatedProperties)
            OnPropertyChanged(p);
        OnPropertyChanged("ColorOrDefault");
    }

    protected void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Runs after each single-field change and before its notifications; it is empty here. Set and
    /// the three fallback getters do not call it.
    /// </summary>
    protected virtual void OnInternalDataChanged() { }
}
