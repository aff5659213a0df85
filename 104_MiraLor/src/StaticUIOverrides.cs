namespace MiraLor
{
    /// <summary>
    /// The application-wide UI defaults that the programs set once, before their first window is
    /// made: the palette of the Telerik controls.
    /// </summary>
    public static class StaticUIOverrides
    {
        public static void Initialize()
        {
            VisualStudio2013PaletteUIOverrides.PrepareDefaultBrushes();
        }
    }
}
