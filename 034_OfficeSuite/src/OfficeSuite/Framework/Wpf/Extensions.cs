using System.Drawing.Imaging;

namespace OfficeSuite.Framework.Wpf;

/// <summary>
/// Lets any INotifyPropertyChangedInvoker raise a notification by property name.
/// </summary>
public static class Extensions
{    
    /// <summary>
    /// Updates the Gui of the bound UI elements to which are bound to
    /// the property that is being identified by the passed in propertyName.
    /// </summary>
    /// <param name="notifyPropertyChangedInvoker"></param>
    /// <param name="propertyName"></param>
    public static void RaisePropertyChanged(this INotifyPropertyChangedInvoker notifyPropertyChangedInvoker, string propertyName)
    {
        // Calls the invoker directly; a null invoker throws here.
        notifyPropertyChangedInvoker.RaisePropertyChanged(propertyName);
    }
}
