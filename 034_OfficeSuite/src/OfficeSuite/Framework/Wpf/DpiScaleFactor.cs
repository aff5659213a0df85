namespace OfficeSuite.Framework.Wpf
{
    /// <summary>
    /// The DPI band of the screen, which picks the decorated image file (@0.8x, @1x, @1.2x, @1.6x).
    /// </summary>
    public enum DpiScaleFactor
    {
        None,
        Small,
        Medium,
        Large,
        ExtraLarge
    }
}
