/*
 * Computes a tree node's left indentation as Indent times the node's depth, then trims it
 * according to how the root is shown.
 */
using System;
using System.Windows.Controls;
using GalreRex.Controls.Wpf.SharpTreeView;

namespace GalreRex.Mail.Wpf.Controls.TreeView
{
    public class OrganizerTreeNodeView : SharpTreeNodeView
    {
        public int Indent
        {
            get;
            set;
        }

        /// <summary>
        /// For example, with Indent 20 a non-root node at level 2 gets 40; that drops to 25 when
        /// the root is shown without its expander, and to 20 when the root is hidden; any negative
        /// result becomes 0.
        /// </summary>
        public override double CalculateIndent()
        {
            int indent = Math.Max(0, Indent * Node.Level);
            if (ParentTreeView.ShowRoot)
            {
                if (!ParentTreeView.ShowRootExpander && ParentTreeView.Root != Node)
                {
                    indent -= 15;
                }
            }
            else
            {
                indent -= Indent;
            }
            if (indent < 0)
            {
                indent = 0;
            }
            return indent;
        }
    }
}
