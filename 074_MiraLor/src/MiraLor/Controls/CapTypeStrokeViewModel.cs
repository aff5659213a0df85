/*
 * Exposes the selection's line cap as a nullable value, where null stands for CAP_NOT_SET both
 * when reading and when writing. With no editor, the getter falls back to -1 cast to LineCapType.
 */
using DocumentLibrary;

namespace MiraLor.Controls
{
    public class CapTypeStrokeViewModel : BaseShapeStrokeViewModel
    {
        public CapTypeStrokeViewModel(IShapeGenericEdit<IShapeLineEditor> implementer) : base(implementer)
        {
        }

        public LineCapType? CapType
        {
            get { return (LineCapType)(IShapeEditor?.getLineCap() ?? (LineCapType)(-1)) is var capType && capType != LineCapType.CAP_NOT_SET ? capType : null; }
            set { SetShapeFillProperty(() => IShapeEditor.setLineCap(value ?? LineCapType.CAP_NOT_SET), true); }
        }
    }
}
