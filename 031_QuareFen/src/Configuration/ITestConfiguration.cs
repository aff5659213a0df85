namespace QuareFen.Configuration;

/// <summary>
/// Reads test configuration values from external source.
/// The test configuration is usually sent from external automation tools.
/// </summary>
public interface ITestConfiguration
{
    /// <summary>
    /// Attempts to read test configuration value from external source.
    /// The value is converted from string to <typeparamref name="T"/> using implicit converter.
    /// </summary>
    /// <typeparam name="T">Type of value to convert to.</typeparam>
    /// <param name="key">The key which is used to read value.</param>
    /// <param name="value">The read value.</param>
    /// <returns><see langword="true"/> if value for given key is found; otherwise - <see langword="false"/>.</returns>
    bool TryReadValue<T>(string key, out T value);

    /// <summary>
    /// Attempts to read test configuration value from external source.
    /// </summary>
    /// <typeparam name="T">Type of value to convert to.</typeparam>
    /// <param name="key">The key which is used to read value.</param>
    /// <param name="valueConverter">Converter which converts value of type <see cref="string"/> to <typeparamref name="T"/>.</param>
    /// <param name="value">The read value.</param>
    /// <returns><see langword="true"/> if value for given key is found; otherwise - <see langword="false"/>.</returns>
    bool TryReadValue<T>(string key, IValueConverter<T> valueConverter, out T value);
}
