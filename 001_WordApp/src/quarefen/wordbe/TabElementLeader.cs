namespace quarefen.wordbe {
/// <summary>
/// The characters that fill the space before a tab stop.
/// </summary>
public enum TabElementLeader {
  NONE = 0,
  DOT,
  HYPHEN,
  UNDERSCORE
}

}
