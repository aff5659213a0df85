/*
 * Contract for editable text that maps between integer content offsets, line numbers and points in
 * a given UIElement's coordinates. Edits go through Replace, with CanReplace as a check, while
 * Undo and Redo return an int plus a selection length, and extraction yields plain text or
 * clipboard HTML.
 */
using System.Windows;
using System.Windows.Media;

using PDF;

namespace PDF.Controls.Annotations
{
  using Point = System.Windows.Point;

  public interface ITextPresenter
  {
    #region length & max length

    int ContentLength
    {
      get;
    }

    int MaxLength
    {
      get;
    }

    #endregion length & max length

    #region modify content

    /// <summary>
    /// Both Replace overloads take a start offset and the length of content to replace; the
    /// rich-text overload also takes a maximum HTML text length.
    /// </summary>
    int Replace(int contentOffset, int length, string replacement);
    int Replace(int contentOffset, int length, RichTextElement replacement, int maxHtmlTextLength);
    bool CanReplace(int contentOffset, int length, string replacement);
    bool SupportsRichText
    {
      get;
    }

    #endregion modify content

    #region Get Caret & TextBoxes for ranges

    /// <summary>
    /// Returns the caret as a top point and a bottom point in relativeTo's coordinates.
    /// </summary>
    void GetCaretPosition(int contentOffset, UIElement relativeTo, bool keepAtLineEnd, out Point top, out Point bottom);

    PathFigureCollection GetTextBoxes(int contentOffset, int contentLength, UIElement relativeTo);

    #endregion Get Caret & TextBoxes for ranges

    #region Content offset by point

    /// <summary>
    /// Unlike ContentOffset, which also takes a line number, this lookup may return no offset at
    /// all; both report atLineEnd.
    /// </summary>
    int? GetContentOffset(Point pt, UIElement relativeTo, bool approximate, out bool atLineEnd);
    int ContentOffset(Point pt, UIElement relativeTo, int line, out bool atLineEnd);

    #endregion Content offset by point

    #region Lines

    int GetLineNumber(int contentOffset, bool keepAtLineEnd);
    int GetLineStart(int line);
    int GetLineLength(int line);

    #endregion Lines

    #region Text boudaries

    bool GetParagraphBoudaries(int contentOffset, out int start, out int legth);

    bool GetWordBoudaries(int contentOffset, out int start, out int legth);

    #endregion Text boudaries

    #region clipboard management

    string ExtractText(int contentOffset, int length);
    string ExtractClipboardHtml(int contentOffset, int length);
    bool CanUndo
    {
      get;
    }

    bool CanRedo
    {
      get;
    }

    int Undo(out int selectionLength);
    int Redo(out int selectionLength);
    void Recover();

    #endregion clipboard management
  }
}
