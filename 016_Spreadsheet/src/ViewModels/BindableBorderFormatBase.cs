using System.ComponentModel;
using System.Windows.Media;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels;

/// <summary>
/// One border side of a cell format that views bind to: its line style, weight and colour, each announced when it changes.
/// </summary>
public class BindableBorderFormatBase : IBorderFormat
{
    private EBorderStyle style;
    private EBorderWeight weight;
    private Color color;

    public event PropertyChangedEventHandler PropertyChanged;

    public EBorderStyle Style
    {
        get => style;
        set { if (style != value) { style = value; OnPropertyChanged(nameof(Style)); } }
    }

    public EBorderWeight Weight
    {
        get => weight;
        set { if (weight != value) { weight = value; OnPropertyChanged(nameof(Weight)); } }
    }

    public Color Color
    {
        get => color;
        set { if (color != value) { color = value; OnPropertyChanged(nameof(Color)); } }
    }

    public void Set(IBorderFormat data)
    {
        Style = data.Style;
        Weight = data.Weight;
        Color = data.Color;
    }

    public void Set(Border data)
    {
        Style = data.Style;
        Weight = data.Weight;
        Color = data.Color;
    }

    public bool IsSame(IBorderFormat other) => other != null && Style == other.Style && Weight == other.Weight && Color == other.Color;

    public bool IsSame(Border other) => other != null && Style == other.Style && Weight == other.Weight && Color == other.Color;

    private void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
