/*
 * Keeps the ribbon's font controls in step with the current selection's font and sends font edits
 * back to the selection. Selection, formula-box font and document events are subscribed in
 * Initialize and removed in Shutdown. Those events and the zoom property changes lead to
 * UpdateFromModel or SetFontData, which replace the shared font data and raise change
 * notifications for every bound property. Each ribbon command builds a Font holding only the
 * attribute it changes and passes it to ApplyFont, which applies it to the selection and, on
 * success, rereads the selection so the ribbon shows the result. CanExecute gates every command
 * and re-raises the CanChange properties only when its combined result changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using ExcelLibInterop;
using QuareFen.Wpf.Controls;
using MiraLor;
using Spreadsheet.EventSources;
using Color = System.Windows.Media.Color;

namespace Spreadsheet.ViewModels;

public class FontFormatRibbonViewModel : BindableFontFormatBase
{
#region Constants

    /// <summary>
    /// Last result of CanExecute; each new result is compared with it so the CanChange
    /// notifications are raised only when the gate changes.
    /// </summary>
    private bool oldCanExecute;
    /// <summary>
    /// Weak reference to the parent passed to Initialize; it stays null before Initialize, so
    /// ParentIsReady returns false until then, and Shutdown clears its target.
    /// </summary>
    private WeakReference rootViewModel;
    /// <summary>
    /// Set between BrowseForArgStarted and BrowseForArgFinished; while true, CanExecute returns
    /// false.
    /// </summary>
    private bool inBrowseForArgs;
    /// <summary>
    /// Checked in OnInternalDataChanged; when true, a change to the font data is pushed to the
    /// selection through Apply.
    /// </summary>
    private bool autoApply = true;
    private DelegateCommand apply_font_name_command;
    private string selectedFontSizeItem;
    /// <summary>
    /// Names the toggle that LastUsedFontValue reports; the toggle handlers set it, and Underline
    /// is both the start value and the fallback for unknown ids.
    /// </summary>
    private string lastUsedFontCommandId = "Underline";

    /// <summary>
    /// Both colors start from the same application resource; the unboxing cast throws if the
    /// resource is missing or is not a Color.
    /// </summary>
    private Color _last_used_font_color =
        (Color)System.Windows.Application.Current.Resources[
            "InvariantSetCellForegrounColor"];
    private Color _fontColor = (Color)System.Windows.Application.Current.Resources[
        "InvariantSetCellForegrounColor"];

#endregion

#region Properties

    public ICommand ApplyFontNameCommand
    {
        get
        {
            // DelegateCommand.canExecute isn't refreshed for the Ribbon but CanChange(.*) is.
            // FontFormatRibbonViewModel.apply_font_name_command.canExecute is called before
            // FontFormatRibbonViewModel.CanChange(.*) and can update the latter.
            return apply_font_name_command ?? (
                apply_font_name_command = new DelegateCommand((arg) =>
                    {
                        DoApplyFontName(arg as string);
                    },
                    (arg) =>
                    {
                        return CanApplyFontName(arg);
                    }
                )
            );
        }
    }

    /// <summary>
    /// Builds a new collection on every read from the Underline and StrikeThrough flags only;
    /// DoubleUnderline adds nothing here.
    /// </summary>
    public System.Windows.TextDecorationCollection TextDecorations
    {
        get
        {
            var theval = new System.Windows.TextDecorationCollection();
            if (Underline)
                theval.Add(System.Windows.TextDecorations.Underline);
            if (StrikeThrough)
                theval.Add(System.Windows.TextDecorations.Strikethrough);
            return theval;
        }
    }

    public double FontSizeRibbon
    {
        get => data.Size ?? 0;
        // Only positive sizes are sent to the SetFontSize command, but the notification is raised
        // either way, so a rejected value such as 0 makes the bound control reread the stored
        // size.
        set
        {
            if (value > 0)
                ExcelApp.ExcelCommands.SetFontSize.Execute(value, null);
            OnPropertyChanged(nameof(FontSizeRibbon));
        }
    }


    public Color AutomaticTextColor => Colors.Black;

    public Color LastUsedFontColor
    {
        get => _last_used_font_color;
        set
        {
            if (value != _last_used_font_color)
            {
                _last_used_font_color = value;
                OnPropertyChanged(nameof(LastUsedFontColor));
            }
        }
    }

    public ColorItem SelectedFontColorItem
    {
        get => new ColorItem(_fontColor);
        // Null falls back to red, and every set also updates LastUsedFontColor, which notifies
        // only when the color actually differs.
        set
        {
            _fontColor = value?.Color ?? Colors.Red;
            LastUsedFontColor = _fontColor;
            OnPropertyChanged(nameof(SelectedFontColorItem));
        }
    }

    public string RibbonFontName
    {
        get => FontName;
        // Writes the name straight into the font data without calling Apply, then also notifies
        // FontName and FontNameOrDefault because they read the same data.
        set
        {
            if (value != FontName)
            {
                data.Name = value;
                OnPropertyChanged(nameof(FontName));
                OnPropertyChanged(nameof(FontNameOrDefault));
                OnPropertyChanged(nameof(RibbonFontName));
            }
        }
    }

    public bool LastUsedFontValue
    {
        get
        {
            // After DoToggleSuperscript, for example, the id is "ToggleSuperscript" and this
            // returns Superscript.
            return lastUsedFontCommandId switch
            {
                "ToggleSubscript" => Subscript,
                "ToggleSuperscript" => Superscript,
                "ToggleStrikethrough" => StrikeThrough,
                "DoubleUnderline" => DoubleUnderline,
                _ => Underline
            };
        }
        // The value is ignored; setting only re-raises the notification.
        set { OnPropertyChanged(nameof(LastUsedFontValue)); }
    }

    /// <summary>
    /// The Is* properties are read-only views of the base flags; their setters discard values so
    /// two-way bindings cannot change the font, which changes only through the toggle commands.
    /// </summary>
    public bool IsUnderline
    {
        get => Underline;
        set { }
    }

    public bool IsDoubleUnderline
    {
        get => DoubleUnderline;
        set { }
    }

    public bool IsStrikeThrough
    {
        get => StrikeThrough;
        set { }
    }

    public bool IsSuperscript
    {
        get => Superscript;
        set { }
    }

    public bool IsSubscript
    {
        get => Subscript;
        set { }
    }

    public string LastUsedFontCommandId
    {
        get => lastUsedFontCommandId;
        set
        {
            if (value != lastUsedFontCommandId)
            {
                lastUsedFontCommandId = value;
                OnPropertyChanged(nameof(LastUsedFontCommandId));
            }
        }
    }

    public double DisplayFontSize
    {
        get
        {
            // Converts points to zoomed screen pixels: for example 12 pt at zoom 1.5 gives 12 ×
            // 1.5 × 96 / 72 = 24.
            return (FontSizeD * ViewModelsFactory.ZoomViewModel.Zoom * 96) / 72;
        }
    }

    /// <summary>
    /// All four CanChange properties share one evaluation path, CanExecute.
    /// </summary>
    public bool CanChangeTextColor => CanExecute();

    public bool CanChangeFontProp => CanExecute();

    public bool CanChangeFontSize => CanExecute();

    public bool CanChangeFontName => CanExecute();

    public string SelectedFontSizeItem
    {
        get => selectedFontSizeItem;

        set
        {
            if (value != selectedFontSizeItem)
            {
                selectedFontSizeItem = value;
                OnPropertyChanged(nameof(SelectedFontSizeItem));
            }
        }
    }

    public MiraLor.Controls.ThemeColorsViewModel ThemeColorsViewModel =>
        ViewModelsFactory.DocumentViewModel.Theme?.ThemeColorsViewModel;

#endregion

#region Constructors

    public FontFormatRibbonViewModel()
    {
    }

#endregion

#region Methods

    public void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
    {
        // Both SelectionDidChange and SelectionChanged reach this handler; it refreshes only when
        // args report a change.
        if (args.Changed)
        {
            UpdateFromModel();
        }
    }

    public void UpdateFromModel()
    {
        Font fnt = null;
        // When reading the selection format fails, null is passed on and SetFontData substitutes a
        // default Font.
        if (ExcelLib.GetSelectionFormat(out var fmt))
        {
            fnt = fmt.Font;
        }

        SetFontData(fnt);
    }

    public void SetFontData(Font fnt)
    {
        // After this line the font data is never null.
        fnt ??= new Font();

        Data = fnt;

        // Formats the size with no decimals to match the text entries of FontSizes, so a size of
        // 11.0 becomes "11".
        var roundedSize = string.Format("{0:0}", FontSizeRibbon);

        SelectedFontSizeItem = FontSizes.Find(v => v == roundedSize);

        // When the font has no color, the previously shown color is kept.
        if (data.Color.HasValue)
        {
            _fontColor = data.Color ?? Colors.Red;
            OnPropertyChanged(nameof(SelectedFontColorItem));
        }

        // Replacing Data changes every derived value, so each bound property is notified by name.
        OnPropertyChanged(nameof(RibbonFontName));
        OnPropertyChanged(nameof(FontSizeRibbon));
        OnPropertyChanged(nameof(DisplayFontSize));
        OnPropertyChanged(nameof(FontSizeD));
        OnPropertyChanged(nameof(SelectedFontSizeItem));

        OnPropertyChanged(nameof(LastUsedFontValue));
        OnPropertyChanged(nameof(IsUnderline));
        OnPropertyChanged(nameof(IsDoubleUnderline));
        OnPropertyChanged(nameof(IsStrikeThrough));
        OnPropertyChanged(nameof(TextDecorations));

        OnPropertyChanged(nameof(IsSuperscript));
        OnPropertyChanged(nameof(IsSubscript));
        OnPropertyChanged(nameof(Bold));
        OnPropertyChanged(nameof(Italic));
    }

    /// <summary>
    /// Must detach exactly what Initialize attached, or the event sources keep calling into this
    /// instance; it also dereferences rootViewModel, so it requires Initialize to have run.
    /// </summary>
    internal void Shutdown(ExcelViewModel parent)
    {
        GlobalControlEvents.SelectionDidChange -= OnSelectionChanged;
        GlobalControlEvents.SelectionChanged -= OnSelectionChanged;
        ViewModelsFactory.ZoomViewModel.PropertyChanged -= OnZoomViewModelPropertyChange;
        GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
        GlobalControlEvents.BrowseForArgStarted -= OnBrowseForArgStarted;
        GlobalControlEvents.FormulaBoxSelectedFontChanged -= OnFormulaBoxSelectedFontChanged;
        GlobalControlEvents.DocumentLoaded -= OnDocumentLoaded;
        rootViewModel.Target = null;
        OnPropertyChanged(nameof(ThemeColorsViewModel));
    }

    /// <summary>
    /// Calling this twice subscribes each handler twice.
    /// </summary>
    internal void Initialize(ExcelViewModel parent)
    {
        GlobalControlEvents.SelectionDidChange += OnSelectionChanged;
        GlobalControlEvents.SelectionChanged += OnSelectionChanged;
        ViewModelsFactory.ZoomViewModel.PropertyChanged += OnZoomViewModelPropertyChange;
        GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
        GlobalControlEvents.BrowseForArgStarted += OnBrowseForArgStarted;
        GlobalControlEvents.FormulaBoxSelectedFontChanged += OnFormulaBoxSelectedFontChanged;
        GlobalControlEvents.DocumentLoaded += OnDocumentLoaded;
        rootViewModel = new WeakReference(parent);
        OnPropertyChanged(nameof(ThemeColorsViewModel));
    }

    private void OnDocumentLoaded(object sender, System.EventArgs e)
    {
        // The theme colors come from the loaded document, so the binding is refreshed on each
        // load.
        OnPropertyChanged(nameof(ThemeColorsViewModel));
    }

    private void OnFormulaBoxSelectedFontChanged(object sender, FormulaBoxSelectedFontChangedEventArgs e)
    {
        SetFontData(e.Font);
    }

    protected bool ParentIsReady()
    {
        var vm = rootViewModel?.Target as ExcelViewModel;

        // False when the parent was never set, has been collected, or refuses commands.
        return vm != null && vm.CanExecuteCommands();
    }

    protected override void OnInternalDataChanged()
    {
        base.OnInternalDataChanged();
        if (autoApply)
        {
            Apply();
        }
    }

    protected void Apply()
    {
        // Sends the whole current font data, not just the field that changed.
        ExcelLib.ApplySelectionFormat(new Format { Font = Data });
    }

    private void OnZoomViewModelPropertyChange(object sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(DisplayFontSize));
    }

    internal void DoSetFontSizeIndex(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        // The parameter is an index into FontSizes; negative or non-int values are ignored, and
        // the chosen entry is parsed as an integer.
        if (e.Parameter is int i && i >= 0)
            ApplyFont(new Font { Size = int.Parse(FontSizes[i]) });
    }

    private void ApplyFont(Font fnt)
    {
        // The ribbon is refreshed only on success; on failure it keeps showing the previous state.
        if (ExcelLib.ApplySelectionFormat(new Format { Font = fnt }))
        {
            UpdateFromModel();
        }
    }

    internal void DoSetFontColor(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        // The unboxing cast throws if the parameter is not a Color.
        ApplyFont(new Font { Color = (Color)e.Parameter });
    }

    internal void DoSetFontSize(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        if (e.Parameter != null)
        {
            // double.Parse reads the text with the current culture and throws on text that is not
            // a number.
            var size = double.Parse(e.Parameter.ToString());
            ApplyFont(new Font { Size = size });
        }
    }

    internal void DoSetFontName(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        // Accepts either a string or a FontFamily, using its Source; any other parameter gives a
        // null name.
        ApplyFont(new Font { Name = e.Parameter as string ?? (e.Parameter as FontFamily)?.Source });
    }

    internal void DoDecreaseFontSize(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        ApplyFont(new Font { Size = GetPreviousFontSize(FontSizeD) });
    }

    internal void DoIncreaseFontSize(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        ApplyFont(new Font { Size = GetNextFontSize(FontSizeD) });
    }

    internal void DoToggleDoubleUnderline(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        // Each toggle records its id first, then applies the inverse of the current flag; the
        // refresh in ApplyFont lets LastUsedFontValue report the new state.
        LastUsedFontCommandId = "DoubleUnderline";
        ApplyFont(new Font { DoubleUnderline = !DoubleUnderline });
    }

    internal void DoToggleUnderline(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        LastUsedFontCommandId = "Underline";
        ApplyFont(new Font { Underline = !Underline });
    }

    internal void DoToggleBold(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        ApplyFont(new Font { Bold = !Bold });
    }

    internal void DoToggleStrikethrough(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        LastUsedFontCommandId = "ToggleStrikethrough";
        ApplyFont(new Font { Strikethrough = !StrikeThrough });
    }

    internal void DoToggleSuperscript(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        LastUsedFontCommandId = "ToggleSuperscript";
        // Superscript and subscript share VerticalAlign, so turning one on replaces the other and
        // turning it off returns to baseline.
        ApplyFont(new Font { VerticalAlign = Superscript ? EFontVertAlign.VertAlignBaseline : EFontVertAlign.VertAlignSuperscript });
    }

    internal void DoToggleSubscript(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        LastUsedFontCommandId = "ToggleSubscript";
        ApplyFont(new Font { VerticalAlign = Subscript ? EFontVertAlign.VertAlignBaseline : EFontVertAlign.VertAlignSubscript });
    }

    internal void DoToggleItalic(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        ApplyFont(new Font { Italic = !Italic });
    }

    private bool CanExecute()
    {
        // Allowed only with no long operation, no argument browsing and a ready parent, and then
        // only when a cell format can be applied or editing is restricted.
        var newCanExecute = !ViewModelsFactory.DocumentViewModel.IsInLongOperation && !inBrowseForArgs &&
                            ParentIsReady() && (ExcelLib.CanApplyCellFormat() ||
                                                MiraLor.Commands.BeginEditGate.IsEditingRestricted);

        if (oldCanExecute != newCanExecute)
        {
            oldCanExecute = newCanExecute;

            OnPropertyChanged(nameof(CanChangeTextColor));
            OnPropertyChanged(nameof(CanChangeFontProp));
            OnPropertyChanged(nameof(CanChangeFontName));
            OnPropertyChanged(nameof(CanChangeFontSize));
            // PatternViewModel is asked to re-evaluate its own gate at the same moment.
            ViewModelsFactory.PatternViewModel.CanExecute();
        }

        return oldCanExecute;
    }

    internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = CanExecute();
    }

    private void OnBrowseForArgStarted(object sender, System.EventArgs e)
    {
        inBrowseForArgs = true;
        // Re-evaluating right away raises the CanChange notifications, so the ribbon updates
        // without waiting for a command query.
        CanExecute();
    }

    private void OnBrowseForArgFinished(object sender, System.EventArgs e)
    {
        inBrowseForArgs = false;
        CanExecute();
    }

    private bool CanApplyFontName(object arg)
    {
        return CanExecute();
    }

    private void DoApplyFontName(string font)
    {
        ApplyFont(new Font { Name = font });
    }

    internal double GetPreviousFontSize(double v)
    {
        // Returns the last entry below v, so the entries must be ascending; with 8, 9, 10, 11, 12,
        // v = 10.5 gives 10, and any v at or below 8 gives 8.
        float res = FontSizesF[0];
        foreach (var s in FontSizesF)
        {
            if (s >= v)
                break;
            res = s;
        }

        return res;
    }

    internal double GetNextFontSize(double v)
    {
        // Returns the first entry strictly above v; with 8 to 12, v = 10 gives 11, and v = 12 or
        // more stays at the last entry, 12.
        float res = FontSizesF[^1];
        foreach (var s in FontSizesF)
        {
            if (s > v)
            {
                res = s;
                break;
            }
        }

        return res;
    }

#endregion
}
