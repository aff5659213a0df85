/*
 * Tick styles 0–3; _in and _out avoid the C# keywords in and out.
 */
namespace DocumentLibrary
{
    public enum TickMark
    {
        cross = 0,
        _in = 1,
        none = 2,
        _out = 3,
        MIN_VALUE = 0,
        MAX_VALUE = 3,
    }
}
