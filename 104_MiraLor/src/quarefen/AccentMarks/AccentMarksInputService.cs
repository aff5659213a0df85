namespace QuareFen.Wpf.AccentMarks;

/// <summary>
/// The accent marks input of the document programs, one for the process; the common dependencies register it, and no
/// code of the parts asks it for anything yet.
/// </summary>
public class AccentMarksInputService
{
}
