/*
 * Holds two settable LineEnding values, LineEnding1 and LineEnding2.
 */
using PDF;

namespace PDF.Controls.Annotations
{
  public interface ILineEndingsContainer
  {
    LineEnding LineEnding1
    {
      get;
      set;
    }

    LineEnding LineEnding2
    {
      get;
      set;
    }

  }
}
