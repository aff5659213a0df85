namespace PDF.Controls
{
  //page content editing mode
  enum PageContentEditingMode : uint
  {
    None = 0,
    /// <summary>
    /// AllContent sets every bit, so a test for any single mode, including ones added later,
    /// succeeds.
    /// </summary>
    AllContent = uint.MaxValue,
    /// <summary>
    /// The single modes are separate bits and can be combined, for example Text | Image.
    /// </summary>
    Text = 1 << 0,
    Image = 1 << 1,
    Path = 1 << 2
  }
}
