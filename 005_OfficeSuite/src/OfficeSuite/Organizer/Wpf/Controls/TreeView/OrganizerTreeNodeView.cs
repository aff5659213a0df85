/*
 * Indents a tree node by Indent per level. It subtracts 15 for non-root nodes when the root shows
 * without an expander, or one Indent when the root is hidden, and never goes below zero: Indent 20
 * at level 2 with a hidden root gives 20.
 */
using OfficeSuite.Controls.Wpf.SharpTreeView;
using System;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public class OrganizerTreeNodeView : SharpTreeNodeView
    {
        public int Indent { get; set; }

        public override double CalculateIndent()
        {
            int indent = Math.Max(0, Indent * Node.Level);

            if (ParentTreeView.ShowRoot)
            {
                if (ParentTreeView.ShowRootExpander == false && ParentTreeView.Root != Node)
                    indent -= 15;
            }
            else
            {
                indent -= Indent;
            }

            if (indent < 0)
                indent = 0;

            return indent;
        }
    }
}
