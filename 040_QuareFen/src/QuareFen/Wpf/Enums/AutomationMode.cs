namespace QuareFen.Wpf.Enums
{
    /// <summary>
    /// Disabled is 0, the default; the rest follow as 1, 2, 3.
    /// </summary>
    public enum AutomationMode
    {
        Disabled = 0,
        FrameworkOnly,
        Basic,
        Advanced
    }
}
