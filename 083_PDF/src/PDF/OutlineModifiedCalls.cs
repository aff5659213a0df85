using System;

namespace PDF
{
	// The half of the wrapper's Outline that the editor's bookmarks panel (092's OutlineView) reads
	// before it records an undo state: whether the outline holds changes that RevertChanges undoes.

	public partial class Outline
	{
		public unsafe bool IsModified
		{
			get
			{
				bool result = Module1.OutlineIsModified(m_pOutline);
				GC.KeepAlive(this);
				return result;
			}
		}
	}
}
