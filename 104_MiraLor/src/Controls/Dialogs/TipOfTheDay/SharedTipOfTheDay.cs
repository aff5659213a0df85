/*
 * Two string constants that identify shared tips, TelreZo and Cross-platform.
 */
namespace MiraLor.Controls.Dialogs.TipOfTheDay
{
    public static class SharedTipOfTheDay
    {
        public const string TelreZo = "TelreZo";

        public const string CrossPlatform = "Cross-platform";
    }
}
