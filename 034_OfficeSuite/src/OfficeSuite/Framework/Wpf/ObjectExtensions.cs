namespace OfficeSuite.Framework.Wpf;

public static class ObjectExtensions
{
    /// <summary>
    /// The value of the public property propertyName of source; null when it has none.
    /// </summary>
    public static object GetPropValue(this object source, string propertyName)
    {
        return source.GetType().GetProperty(propertyName)?.GetValue(source);
    }
}
