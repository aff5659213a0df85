using System.Runtime.InteropServices;

namespace ExcelLibInterop
{
  /// <summary>
  /// One entry of a list rule's drop-down with its colours, as the engine keeps it: the entry's text, and its fill and
  /// text colours as ARGB values where the rule sets them (HasBackground, HasForeground).
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public class ColoredListValue
  {
    public string Value { get; set; }

    public uint Background { get; set; }

    public uint Foreground { get; set; }

    public bool HasBackground { get; set; }

    public bool HasForeground { get; set; }
  }
}
