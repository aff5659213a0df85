namespace QuareFen.Windows.CommandLine;
/// <summary>
/// Provides methods to <see href="https://learn.microsoft.com/en-us/cpp/c-language/parsing-c-command-line-arguments">format command line arguments</see> to be escaped using quotation marks.
/// </summary>
public static class ArgumentFormatter
{
    /// <summary>
    /// Every argument has the form /name or /name=value.
    /// </summary>
    private const string EQUAL_SIGN = "=",
                         ARGUMENT_PREFIX = "/";

    /// <summary>
    /// A wrapper around <see cref="FormatCore(string,string)"/> to provide a more
    /// obvious intention.
    /// </summary>
    /// <param name="argumentName">The argument name.</param>
    /// <param name="argumentValue">The argument value.</param>
    public static string FormatWithQuotes(string argumentName, string argumentValue) => FormatCore(argumentName, argumentValue);

    /// <summary>
    /// Formats the specified <see href="https://learn.microsoft.com/en-us/cpp/c-language/parsing-c-command-line-arguments">argument</see> and an accompanying value with the <see cref="EQUAL_SIGN"/> mark
    /// so the argument value can be easily escaped later.
    /// </summary>
    /// <param name="argumentName">The argument name.</param>
    /// <param name="argumentValue">The argument value.</param>
    public static string FormatWithoutQuotes(string argumentName, string argumentValue) => string.Format("{0}{1}{2}{3}", ARGUMENT_PREFIX, argumentName, EQUAL_SIGN, argumentValue);


    /// <summary>
    /// Formats the specified <see href="https://learn.microsoft.com/en-us/cpp/c-language/parsing-c-command-line-arguments">argument</see> without the accompanying <see cref="string">value</see>.
    /// </summary>
    /// <param name="argument">The argument name.</param>
    /// <returns>The formatted string.</returns>
    public static string Format(string argument) => FormatCore(argument);

    /// <summary>
    /// Joins the specified <paramref name="argumentPairs"/> to return an argument command line string.
    /// </summary>
    /// <param name="argumentPairs">The argument pairs.</param>
    /// <returns>The argument line string.</returns>
    public static string Format(params string[] argumentPairs) => string.Join(" ", argumentPairs);

    /// <summary>
    /// Formats the specified <paramref name="argumentName"/> inferring that the value is null.
    /// </summary>
    /// <param name="argumentName">The argument name.</param>
    private static string FormatCore(string argumentName) => string.Format("{0}{1}", ARGUMENT_PREFIX, argumentName);

    /// <summary>
    /// Blanket format for an argument name, value and and the <see cref="ARGUMENT_PREFIX"/> and <see cref="EQUAL_SIGN"/>.
    /// </summary>
    /// <param name="argumentName">The argument name.</param>
    /// <param name="argumentValue">The argument value.</param>
    private static string FormatCore(string argumentName, string argumentValue) => $"{ARGUMENT_PREFIX}{argumentName}{EQUAL_SIGN}\"{argumentValue}\"";
}
