/*
 * Wraps an ExcelLibInterop.Pattern fill made of a back color, a fore color and a pattern type, and
 * exposes them for binding. ForeColorOrDefault and RemappedForeColorOrDefault turn the fill into a
 * color for display, falling back to the document's default background when the type is none or no
 * fore color is set. Setters notify on a real change. Set replaces the whole pattern and raises
 * the fields that differ, plus the two derived colors.
 */
using System.ComponentModel;
using System.Windows;
using ExcelLibInterop;
using Spreadsheet.Utils;
using Color = System.Windows.Media.Color;

namespace Spreadsheet.ViewModels;

public class BindablePatternFormat : IPatternFormat, IBaseViewModel, INotifyPropertyChanged
{
    #region Data Holder

    private ExcelLibInterop.Pattern data = new ExcelLibInterop.Pattern();
    /// <summary>
    /// Use for setter purposes only.
    /// </summary>
    protected ExcelLibInterop.Pattern Data { get => data; set => Set(value); }

    #endregion
    // Implementation of IPatternFormat

    #region IPatternFormat members 

    public Color BackColor
    {
        // Reading Value requires BackColor to be set, otherwise it throws
        // InvalidOperationException.
        get => data.BackColor.Value;
        set
        {
            if (data.BackColor != value)
            {
                data.BackColor = value;
                OnPropertyChanged("BackColor");
            }
        }
    }

    public Color RemappedForeColorOrDefault
    {
        get
        {
            // The fore color is passed through ExcelLib.RemapColor only when a pattern type is set
            // and a fore color exists; every other case gives the document default.
            if (Type != EPatternType.xlPatternNone)
            {
                if (data.ForeColor != null)
                    return ExcelLib.RemapColor(data.ForeColor.Value);
            }
            return ViewModelsFactory.DocumentViewModel.DefaultDocumentBackgroundColor;
        }
    }

    public Color ForeColorOrDefault
    {
        get
        {
            if (Type != EPatternType.xlPatternNone)
                return data.ForeColor ?? ViewModelsFactory.DocumentViewModel.DefaultDocumentBackgroundColor;
            return ViewModelsFactory.DocumentViewModel.DefaultDocumentBackgroundColor;
        }
    }

    public Color ForeColor
    {
        get => data.ForeColor.Value;
        set
        {
            if (data.ForeColor != value)
            {
                data.ForeColor = value;
                OnPropertyChanged("ForeColor");
                OnPropertyChanged("ForeColorOrDefault");
                // Both derived colors read ForeColor, so they are raised with it.
                OnPropertyChanged("RemappedForeColorOrDefault");
            }
        }
    }

    public EPatternType Type
    {
        get => data.Type ?? 0;
        set
        {
            // The derived colors also depend on Type, so they are raised together with Type.
            if (data.Type != value)
            {
                data.Type = value;
                OnPropertyChanged("Type");
                OnPropertyChanged("ForeColorOrDefault");
                OnPropertyChanged("RemappedForeColorOrDefault");
            }
        }
    }

    /// <summary>
    /// Lifecycle hooks from IBaseViewModel, empty here and open to overriding.
    /// </summary>
    public virtual void Initialize(ExcelViewModel parent)
    {
    }

    public virtual void Shutdown(ExcelViewModel parent)
    {
    }
    public void Set(ExcelLibInterop.Pattern data)
    {
        if (this.data != data)
        {
            Spreadsheet.Utils.PropertyChangeTracker tracker = new Spreadsheet.Utils.PropertyChangeTracker();
            tracker.Track("BackColor", this.data.BackColor != data.BackColor);
            tracker.Track("ForeColor", this.data.ForeColor != data.ForeColor);
            tracker.Track("Type", this.data.Type != data.Type);
            // Replaced only after all three comparisons have read the old values.
            this.data = data;

            foreach (var p in tracker.updatedProperties)
                OnPropertyChanged(p);
        }

        // Raised even when != finds no difference, so the derived colors are refreshed on every
        // call.
        OnPropertyChanged("ForeColorOrDefault");
        OnPropertyChanged("RemappedForeColorOrDefault");
    }
    #endregion

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
