/*
 * Assigns a backing field through ref; the bool result reports whether it was set.
 */
namespace OfficeSuite.Framework.Wpf
{
    public interface IPropertySetter
    {
        bool SetProperty<T>(ref T storage, T value, string propertyName);
    }
}
