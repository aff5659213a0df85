namespace ExcelLibInterop
{
  /// <summary>
  /// The protection part of a cell format, as the engine hands it out and takes it back: each flag is null when the
  /// selection mixes cells that differ in it, or when it is left unchanged.
  /// </summary>
  public class Protection
  {
    public bool? Locked { get; set; }

    public bool? FormulaHidden { get; set; }

    internal object MemberwiseCopy() => MemberwiseClone();
  }
}
