namespace QuareFen.Configuration
{
    /// <summary>
    /// Turns a configuration element into a value of <typeparamref name="T"/>.
    /// </summary>
    public interface IValueConverter<T>
    {
        T Convert(object value);
    }
}
