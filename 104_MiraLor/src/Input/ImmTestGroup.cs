namespace MiraLor.Input;

/// <summary>
/// Selects which subset of IME keyboard input tests to run.
/// </summary>
public enum ImmTestGroup
{
    /// <summary>Run all tests including informational ones.</summary>
    All,

    /// <summary>English / OEM variants (ENG-OEM-TEST-01) only.</summary>
    English,

    /// <summary>Bulgarian variants (BG-OEM-TEST-01/02) only.</summary>
    Bulgarian,

    /// <summary>Japanese (Microsoft IME) variants (JPN-OEM-TEST-01/02/05) only.</summary>
    Japanese,

    /// <summary>Chinese Traditional (Microsoft Bopomofo) variants (CHT-OEM-TEST-01/02) only.</summary>
    ChineseTraditional,

    /// <summary>Korean (Microsoft Input Method) variants (KRN-OEM-TEST-01/05) only.</summary>
    Korean,

    /// <summary>Cursor visibility regression control (CURSOR-VISIBILITY-TEST-01) only.</summary>
    CursorVisibility,
}
