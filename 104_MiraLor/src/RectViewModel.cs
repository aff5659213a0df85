using System.ComponentModel;
using System.Windows;

/// <summary>
/// A view model placed over a page at a rectangle (a page tile, a table of contents, a bubble): overlays draw
/// its rect. Two of them are equal when they are of one type and stand at the same rectangle. In the global
/// namespace, where all its callers (WordApp, WordApp.ViewModels, OfficeSuite.Wpf.Controls.AiBubble) find it.
/// </summary>
public class RectViewModel : INotifyPropertyChanged
{
    private Rect _rect;

    public Rect rect
    {
        get
        {
            return _rect;
        }

        set
        {
            _rect = value;
            NotifyPropertyChanged("rect");
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void NotifyPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public override bool Equals(object obj)
    {
        return obj is RectViewModel other && other.GetType() == GetType() && other._rect.Equals(_rect);
    }

    public override int GetHashCode()
    {
        return _rect.GetHashCode();
    }
}
