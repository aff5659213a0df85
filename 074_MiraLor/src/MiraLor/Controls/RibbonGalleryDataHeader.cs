/*
 * A gallery entry that always reports itself as a group header and carries only its header text.
 */
using System.Windows;

namespace MiraLor.Controls
{
  public sealed class RibbonGalleryDataHeader : IRibbonGalleryData
  {
    public bool IsGroupHeader
    {
      get { return true; }
    }

    public string Header { get; set; }
  }
}
