/*
 * Holds one event name string, ChartOperation, whose value equals its member name.
 */
namespace MiraLor.Controls
{
    public static class ChartEvents
    {
        public const string ChartOperation = "ChartOperation";
    }
}
