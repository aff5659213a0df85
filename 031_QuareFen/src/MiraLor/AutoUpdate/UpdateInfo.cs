namespace MiraLor.AutoUpdate;

/// <summary>
/// What the suite keeps about an update in its settings as JSON (104's JSON context names it); no file of the parts
/// reads or writes a member of it yet, so it holds none.
/// </summary>
public class UpdateInfo
{
}
