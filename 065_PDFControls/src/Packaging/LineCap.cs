namespace PDF.Controls.Packaging
{
  /// <summary>
  /// Enumerates values the method to use at ends of dashes.
  /// </summary>
  public enum LineCap
  {
    /// <summary>
    /// The dash has a square end at its end point (no half-square).
    /// </summary>
    Butt,
    /// <summary>
    /// The dash has a rounded end at its end point; dash's diameter is the same as its width.
    /// </summary>
    Round,
    /// <summary>
    /// The dash has a square surface past its end point (half square).
    /// </summary>
    ProjectingSquare
  }
}
