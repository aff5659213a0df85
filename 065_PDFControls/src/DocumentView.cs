using PDF;

using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace PDF.Controls
{
  using Point = System.Windows.Point;
  /// <summary>
  /// Enumerates values for the PageScrollMode property in DocumentView
  /// </summary>
  public enum PageScrollMode
  {
    /// <summary>
    /// Controls whether scrolling moves from page to page.
    /// </summary>
    Disabled,
    /// <summary>
    /// Page scrolling only while the whole page fits in the viewport. When the page overflows,
    /// scrolling stays inside it.
    /// </summary>
    EnabledWhenPageFitsInView,
    Enabled,
    Horizontal
  }

  /// <summary>
  /// Enumerates the methods of selecting text in the DocumentView (there is not an element that enables the user to choose the method of selection).
  /// </summary>
  public enum TextSelectionMode
  {
    /// <summary>
    /// Text selection using the mouse.
    /// </summary>
    Mouse,
    /// <summary>
    /// Text selection using the touch. Selection handles appear to enable users adjust the selection.
    /// </summary>
    Finger,
  }

  /// <summary>
  /// A Markup Document hit testing, as it relates for example to a LinkAction
  /// </summary>
  public enum TextHitTestResult
  {
    /// <summary>
    /// No link at position
    /// </summary>
    None,
    /// <summary>
    /// A text link at position. A PreviewMouseLeftButtonUp event on this position will remove the text selection from the Markup Document.
    /// </summary>
    Text,
    /// <summary>
    /// A URI link at position. A PreviewMouseLeftButtonUp event on this position will process a LinkAction
    /// </summary>
    Uri
  }

  /// <summary>
  /// Defines a provider for PDFControls pages
  /// </summary>
  public interface IPagesProvider
  {
    /// <summary>Number of pages</summary>
    int PagesCount
    {
      // Page indices run from 0 to PagesCount minus 1. When this value changes, PagesCountChanged
      // should be raised so the container measures again.
      get;
    }

    /// <summary>
    /// Get the size of the page with specified zero-based index
    /// </summary>
    /// <param name="index">Page zero-based index</param>
    /// <returns>Page size or null if page size is unknown</returns>
    Size? PageSize(int index);

    /// <summary>
    /// Call-back to create page view. Normally this function should create a PageView(Control child) derived class instance 
    /// </summary>
    /// <param name="pageNumber">The page number to be rendered.</param>
    /// <returns>The page View instance</returns>
    /// <remarks>The page view is a canvas/panel that will be holding annotation/form field views.They will receive mouse events. It should not have a significant background, since this would block mouse events</remarks>
    UIElement CreatePageView(int pageNumber);

    /// <summary>
    /// Destroys a page view if no longer visible. These page views are created by the CreatePageView
    /// </summary>
    /// <param name="pageView">The Page to destroy</param>
    void ReleasePageView(UIElement pageView);

    /// <summary>Called when viewport geometry changes</summary>
    void OnViewportChanged(PagesContainer container);

    /// <summary>
    /// Event, that is raised by provider when size for some/all pages is changed after container(for example zoom level was changed).
    /// Container invalidate it's measure and arrange when this event is handled.
    /// </summary>
    event EventHandler PageSizeChanged;

    /// <summary>
    /// Event, that is rised when total number of pages is changed. Container invalidate it's measure and arrange when this event is handled.
    /// </summary>
    event EventHandler PagesCountChanged;

    /// <summary>
    /// Perform hit test on document content, requesting an LinkAction execution for an URI link
    /// </summary>
    /// <param name="container">The PagesContainer hit</param>
    /// <param name="point">The point of interest to hit test on</param>
    /// <returns>A URI to request LinkAction for if a URI link is hit at point, otherwise, null. The uri will be requested even if a text link is hit at point.</returns>
    string GetLinkUri(PagesContainer container, Point point);

    /// <summary>
    /// Helper method to determine for a specified Point and a TextSelectionMode whether a Markup Document text is located at that point and its index.
    /// </summary>
    /// <param name="container">The PagesContainer bearing text.</param>
    /// <param name="mode">The TestSelectionMode to use.</param>
    /// <param name="point">The Point to perform a hit test against.</param>
    /// <param name="clickCount">The number of user clicks tp use in this hit test.</param>
    /// <returns>true if a text was found at the point</returns>
    bool SelectText(PagesContainer container, TextSelectionMode mode, Point point, int clickCount);

    /// <summary>
    /// Clear the text caret from the Markup Document. The function will invalidate Caret, normally because a text modification took place in the Document.
    /// </summary>
    /// <param name="container">The PagesContainer that bears the caret.</param>
    /// <param name="point">The Point to perform a hit test against to determine the position of the caret.</param>
    void MoveCaret(PagesContainer container, Point point);


    /// <summary>
    /// Helper method to determine the caret index for a TextHandle.
    /// </summary>
    /// <param name="position">The Point to perform a hit test against.</param>
    void TextHandlePressed(int position);


    /// <summary>
    /// Perform hit test on document content
    /// </summary>
    /// <param name="point">The point of interest to hit test</param>
    /// <returns>HitTestResult on location - has a target, when mouse pointer is hovering above text link or URI link</returns>
    TextHitTestResult TextHitTest(PagesContainer container, Point point);

    ///<summary> Specifies whether the control identifies URIs in text.</summary>
    bool IdentifyURIs
    {
      // When this is set, hit tests can report URI links found in plain text as well as explicit
      // links.
      get;
      set;
    }
  }

  /// <summary>
  /// Enumerates values to control the behavior of SearchText and FindNext methods of the DocumentView.
  /// </summary>
  public enum SearchFlags
  {
    /// <summary>
    /// Values are bits and can be combined, even though the enum is not marked with the Flags
    /// attribute.
    /// </summary>
    None = 0,
    MatchCase = 1,
    MatchWholeWord = 2,
    /// <summary>
    /// All is 3, both matching options together.
    /// </summary>
    All = MatchCase | MatchWholeWord
  }

  /// <summary>
  /// Markup Document processing behavior during the ProcessPage event
  /// </summary>
  public enum ProcessPageResult
  {
    /// <summary>
    /// Forwards the Markup Document to the renderer
    /// </summary>
    Processed,
    /// <summary>
    /// Skip page during printing or exporting to an image
    /// </summary>
    Skipped,
    /// <summary>
    /// Terminate the process pages loop
    /// </summary>
    Break,
  }

  /// <summary>
  /// Resizing mode
  /// </summary>
  public enum ResizeMode
  {
    /// <summary>
    /// Drag resizes by following the pointer with a handle. The value is reported through
    /// IDragHandler.ResizeMode.
    /// </summary>
    Drag,
    Free,
    /// <summary>
    /// No resizing: the handler edits an existing shape (moves it or one of its points).
    /// </summary>
    None
  }
  /// <summary>
  /// Declares a delegate to save a Document to a stream.
  /// </summary>
  /// <param name="document">The Document instance to save to the stream.</param>
  /// <param name="path">The FileName parameter specifies the complete path of the file describing the target stream.</param>
  /// <param name="cancellationToken">A CancellationToken to check prior to saving.</param>
  /// <param name="progress">A object implementing the IProgress<double> interface to query for progress. Strep has to be a value between 0 and 1.</param>
  public delegate Task SaveTask(Document document, string path, CancellationToken cancellationToken, IProgress<double> progress);

  /// <summary>
  /// Enumerates values for the type of scripts
  /// </summary>
  public enum ScriptType
  {
    /// <summary>
    /// Chooses the interpreter for a script. JS and FormCalc have different syntax, so the two must
    /// not be swapped.
    /// </summary>
    JS,
    FormCalc,
  };

}
