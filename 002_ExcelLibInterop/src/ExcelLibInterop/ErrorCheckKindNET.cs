using System;

namespace ExcelLibInterop
{
  /// <summary>
  /// The kinds of cell errors that the engine's background error checking looks for; bit flags,
  /// combined with OR into the set that ErrorCheckingSettings hands to the engine.
  /// </summary>
  [Flags]
  public enum ErrorCheckKindNET
  {
    EVALERROR = 0x0001,
    NUMBERSASTEXT = 0x0002,
    INCONSISTENTRANGEFORMULA = 0x0004,
    OMITTEDCELLS = 0x0008,
    EMPTYCELLREFERENCES = 0x0010,
    INCONSISTENTVALUE = 0x0020,
    UNINITIALIZEDNAME = 0x0040
  }
}
