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

    /// <summary>
    /// The PDF editor's win-back banderol: the licence has expired and a trial is still available.
    /// </summary>
    LicenseExpired,

    /// <summary>
    /// The PDF editor's win-back banderol: the licence has expired and no trial is available.
    /// </summary>
    TrialExpired,

    /// <summary>
    /// The PDF editor's win-back banderol: the licence is about to expire.
    /// </summary>
    AboutToExpire,
}
