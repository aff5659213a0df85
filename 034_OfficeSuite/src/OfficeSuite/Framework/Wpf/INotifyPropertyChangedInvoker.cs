/*
 * Lets other code raise a property-change notification by name on the implementer.
 */
namespace OfficeSuite.Framework.Wpf
{
    public interface INotifyPropertyChangedInvoker
    {
        void RaisePropertyChanged(string propertyName);
    }
}
