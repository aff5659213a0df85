/*
 * Holds a Window and raises PropertyChanged for "Window" when it is replaced, so bindings on it
 * update once the window becomes known.
 */
using System.Collections.Generic;
using System.Windows;

namespace OfficeSuite.Framework.Wpf.ViewModels;

public class WindowProvider : System.ComponentModel.INotifyPropertyChanged
{
    private Window window;

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    public Window Window
    {
        get => window;
        set
        {
            // Assigning the same window again, or null while already null, raises no notification.
            if (!EqualityComparer<Window>.Default.Equals(window, value))
            {
                window = value;
                RaisePropertyChanged("Window");
            }
        }
    }

    protected void RaisePropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }
}
