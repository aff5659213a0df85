/*
 * Holds six border sides (bottom, top, left, right and two diagonals) for data binding, each a
 * BindableBorderFormatBase created with the instance. The fields are never reassigned. A setter
 * passes the incoming value to the held object's Set and then raises PropertyChanged with the
 * side's name, but only when IsSame reports a difference. A binding that captured a side object
 * therefore keeps the same instance across updates.
 */
using System.ComponentModel;

namespace Spreadsheet.ViewModels;


public class BindableBordersFormatBase : IBordersFormat, INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    private IBorderFormat bottom = new BindableBorderFormatBase();
    public IBorderFormat Bottom
    {
        get => bottom;
        set
        {
            if (!bottom.IsSame(value))
            {
                // The incoming value goes into the existing object rather than replacing the
                // field, so anyone holding the getter's result keeps seeing the current side.
                bottom.Set(value);
                OnPropertyChanged("Bottom");
            }
        }
    }

    private IBorderFormat diagonalLeft = new BindableBorderFormatBase();
    public IBorderFormat DiagonalLeft
    {
        get => diagonalLeft;
        set
        {
            if (!diagonalLeft.IsSame(value))
            {
                diagonalLeft.Set(value);
                OnPropertyChanged("DiagonalLeft");
            }
        }
    }

    private IBorderFormat diagonalRight = new BindableBorderFormatBase();
    public IBorderFormat DiagonalRight
    {
        get => diagonalRight;
        set
        {
            if (!diagonalRight.IsSame(value))
            {
                diagonalRight.Set(value);
                OnPropertyChanged("DiagonalRight");
            }
        }
    }

    private IBorderFormat left = new BindableBorderFormatBase();
    public IBorderFormat Left
    {
        get => left;
        set
        {
            if (!left.IsSame(value))
            {
                left.Set(value);
                OnPropertyChanged("Left");
            }
        }
    }

    private IBorderFormat right = new BindableBorderFormatBase();
    public IBorderFormat Right
    {
        get => right;
        set
        {
            if (!right.IsSame(value))
            {
                right.Set(value);
                OnPropertyChanged("Right");
            }
        }
    }

    private IBorderFormat top = new BindableBorderFormatBase();
    public IBorderFormat Top
    {
        get => top;
        set
        {
            if (!top.IsSame(value))
            {
                top.Set(value);
                OnPropertyChanged("Top");
            }
        }
    }

    protected void OnPropertyChanged(string name)
    {
        // With no subscribers the null-conditional call does nothing, so notifying is always
        // allowed.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
