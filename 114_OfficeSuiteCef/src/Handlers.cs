using CefSharp;
using System;
using System.Text;

namespace OfficeSuite.Cef
{
    /// <summary>
    /// The browser's popup handling: the suite opens no browser windows of its own.
    /// </summary>
    public class LifeSpanHandler : ILifeSpanHandler
    {
    }

    /// <summary>
    /// The browser's keyboard handling: the keys reach the host through CefWebBrowser.KeyEvent.
    /// </summary>
    public class KeyboardHandler : IKeyboardHandler
    {
    }

    /// <summary>
    /// Marks a method of an object bound into a page that the page's script calls by its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptMappedMethodAttribute : Attribute
    {
        public JavascriptMappedMethodAttribute(string warning)
        {
            Warning = warning;
        }

        public string Warning { get; }
    }

    /// <summary>
    /// Encodes a string for a JavaScript string literal in single or double quotes.
    /// </summary>
    public static class JavascriptStringEncoder
    {
        public static string JavaScriptStringEncode(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            var builder = new StringBuilder(value.Length + 8);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': builder.Append("\\\\"); break;
                    case '\'': builder.Append("\\'"); break;
                    case '"': builder.Append("\\\""); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    default:
                        if (c < ' ' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// Makes a link that the page hands over into one the shell can open: a bare "www." host
    /// gets the http scheme; anything else passes unchanged.
    /// </summary>
    public static class ShellUrlTransformer
    {
        public static string Transform(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return url;
            }

            var trimmed = url.Trim();
            if (trimmed.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
            {
                return "http://" + trimmed;
            }

            return trimmed;
        }
    }
}
