/*
 * Image-editor tool that resets its settings and attaches or detaches its UI on a preview panel
 * for a croppable target.
 */
using System.Windows.Controls;
using QuareFen.Wpf.Controls.ImageEditor.ImageEditorTools;

namespace QuareFen.Wpf.Controls.ImageEditor;

public interface ITool
{
    void ResetSettings();
    void AttachUI(Panel previewPanel, ICroppable croppable);
    void DetachUI();
}
