namespace MiraLor.Banderols.UI.FileVersionBanderol;

/// <summary>
/// Shown while an older version of the document is open; it is removed when the document leaves
/// read-only mode.
/// </summary>
public class FileVersionBanderolViewModel : BanderolViewModel
{
}
