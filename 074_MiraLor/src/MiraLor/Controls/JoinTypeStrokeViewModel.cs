/*
 * Exposes the selection's line join as a nullable value, where null stands for LJ_NOT_SET both
 * when reading and when writing. With no editor, the getter falls back to -1 cast to LineJoinType.
 */
using DocumentLibrary;

namespace MiraLor.Controls
{
    public class JoinTypeStrokeViewModel : BaseShapeStrokeViewModel
    {
        public JoinTypeStrokeViewModel(IShapeGenericEdit<IShapeLineEditor> implementer) : base(implementer)
        {
        }

        public LineJoinType? JoinType
        {
            get { return (LineJoinType)(IShapeEditor?.getLineJoin() ?? (LineJoinType)(-1)) is var joinType && joinType != LineJoinType.LJ_NOT_SET ? joinType : null; }
            set { SetShapeFillProperty(() => IShapeEditor.setLineJoin(value ?? LineJoinType.LJ_NOT_SET), true); }
        }
    }
}
