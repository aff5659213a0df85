using System;
using System.Collections.Generic;

namespace PDF
{
	// The half of Outline that 119's OutlineEditor (the bookmark tree's edits) calls: the inserts
	// hand their arguments to the engine, which reports the new item through OutlineItemInserted.
	public partial class Outline
	{
		/// <summary>
		/// Inserts a top-level item at index, with its title, action (null for none), style and
		/// colour (0xRRGGBB).
		/// </summary>
		public unsafe void InsertItem(int index, string text, PDF.Action action, bool bold, bool italic, uint color)
		{
			Insert(null, index, text, action, bold, italic, color);
		}

		internal unsafe void Insert(CPdfOutlineItem* parent, int index, string text, PDF.Action action, bool bold, bool italic, uint color)
		{
			fixed (char* pText = text)
			{
				Error.ThrowIfError(Module1.OutlineInsertItem(m_pOutline, (CPdfOutlineContainer*)parent, (ulong)index, pText,
					action != null ? action.PdfAction : null, bold, italic, color));
			}
			GC.KeepAlive(this);
		}

		public partial class Item
		{
			/// <summary>
			/// Inserts a child item at index, with its title, action (null for none), style and
			/// colour (0xRRGGBB).
			/// </summary>
			public unsafe void InsertChild(int index, string text, PDF.Action action, bool bold, bool italic, uint color)
			{
				Outline.Insert(m_pItem, index, text, action, bold, italic, color);
				GC.KeepAlive(this);
			}

			/// <summary>
			/// The item's position among its parent's children (among the top-level items for a
			/// top-level item); -1 when its outline no longer holds it.
			/// </summary>
			public int IndexInParent
			{
				get
				{
					PDF.Outline outline = Outline;
					return outline == null ? -1 : IndexIn(outline.mItems, this);
				}
			}

			/// <summary>
			/// The position of the item among the children of its parent, or among the top-level
			/// items; -1 when the outline does not hold it.
			/// </summary>
			private static int IndexIn(IList<PDF.Outline.Item> items, PDF.Outline.Item item)
			{
				int index = items.IndexOf(item);
				if (index >= 0)
					return index;
				foreach (PDF.Outline.Item child in items)
				{
					index = IndexIn(child.mChildren, item);
					if (index >= 0)
						return index;
				}
				return -1;
			}
		}
	}
}
