namespace QuareFen.Wpf.Enums
{
    /// <summary>
    /// Disabled is 0, the default; the rest follow as 1, 2, 3, 4 (OnDemand: a window keeps the
    /// framework's automation peer).
    /// </summary>
    public enum AutomationMode
    {
        Disabled = 0,
        FrameworkOnly,
        Basic,
        Advanced,
        OnDemand,
        Content
    }
}
