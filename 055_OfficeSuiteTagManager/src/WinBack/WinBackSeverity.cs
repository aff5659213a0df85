namespace OfficeSuite.TagManager.WinBack;

/// <summary>
/// The values rise in order from Low through Normal to High.
/// </summary>
public enum WinBackSeverity
{
    /// <summary>
    /// Minor.
    /// </summary>
    Low,

    /// <summary>
    /// Some.
    /// </summary>
    Normal,

    /// <summary>
    /// Important.
    /// </summary>
    High,
}
