/*
 * Lets code tell group-header entries in a ribbon gallery apart from ordinary items.
 */
using System.Windows;

namespace MiraLor.Controls
{
  public interface IRibbonGalleryData
  {
    bool IsGroupHeader { get; }
  }
}
