/*
 * Declares a content popup event handler and a generic TryParse-style delegate that returns
 * success and hands back the parsed value through an out parameter.
 */
namespace MiraLor
{
    public delegate void ContentPopupEventHandler(object sender, ContextPopupEventArgs args);

    public delegate bool TryParseHandler<T>(string input, out T value);
}
