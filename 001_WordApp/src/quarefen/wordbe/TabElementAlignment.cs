namespace quarefen.wordbe {
/// <summary>
/// A tab stop's alignment. The ruler's alignment button steps through the values in order, from JC_LEFT to
/// JC_CENTER_LATIN, so they are numbered one after another.
/// </summary>
public enum TabElementAlignment {
  JC_LEFT = 0,
  JC_CENTER,
  JC_RIGHT,
  JC_DECIMAL,
  JC_BAR,
  JC_CENTER_LATIN
}

}
