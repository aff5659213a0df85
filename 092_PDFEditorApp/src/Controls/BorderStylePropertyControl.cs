/*
 * Border style editor that adds nothing to the base's Icon property.
 */
using System.Windows.Controls;

namespace PDFEditorApp.Controls
{
  public class BorderStylePropertyControl : AnnotationPropertyControlBase
  {
  }
}
