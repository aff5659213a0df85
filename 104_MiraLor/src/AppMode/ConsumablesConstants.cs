/*
 * Holds two constant string keys used to identify consumables by name.
 */
namespace MiraLor.AppMode
{
    public static class ConsumablesConstants
    {
        public const string Torlatix = "torlatix";
        public const string TextAI = "text_ai";
    }
}
