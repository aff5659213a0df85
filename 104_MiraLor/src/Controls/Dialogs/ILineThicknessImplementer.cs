/*
 * Exposes a line thickness as a readable and writable double property.
 */
namespace MiraLor.Controls.Dialogs
{
    public interface ILineThicknessImplementer
    {
        double LineThickness { get; set; }
    }
}
