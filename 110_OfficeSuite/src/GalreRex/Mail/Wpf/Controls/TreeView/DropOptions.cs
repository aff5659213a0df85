/*
 * Holds an immutable pair of copy and move permissions, and dropping is allowed when either one is
 * true.
 */
namespace GalreRex.Mail.Wpf.Controls.TreeView
{
    public struct DropOptions
    {
        public DropOptions(bool canCopy, bool canMove)
        {
            CanCopy = canCopy;
            CanMove = canMove;
        }


        public bool CanCopy { get; }

        public bool CanMove { get; }

        public bool CanDrop => CanCopy || CanMove;
    }
}
