using System;
using System.Collections.Generic;

namespace PDF
{
	/// <summary>
	/// An outline item, named by its index path from the root: [2, 0] is the first child of the
	/// third item.
	/// </summary>
	public class IndexPathEventArgs : EventArgs
	{
		public IndexPathEventArgs(IList<int> indexPath)
		{
			IndexPath = indexPath;
		}

		public IList<int> IndexPath { get; }
	}

	/// <summary>
	/// An outline item moved from one index path to another.
	/// </summary>
	public class IndexPathMoveEventArgs : EventArgs
	{
		public IndexPathMoveEventArgs(IList<int> source, IList<int> destination)
		{
			Source = source;
			Destination = destination;
		}

		public IList<int> Source { get; }

		public IList<int> Destination { get; }
	}

	/// <summary>
	/// A range of pages, both ends included.
	/// </summary>
	public class PageRangeEventArgs : EventArgs
	{
		public PageRangeEventArgs(int fromPage, int toPage)
		{
			FromPage = fromPage;
			ToPage = toPage;
		}

		public int FromPage { get; }

		public int ToPage { get; }
	}

	/// <summary>
	/// A range of pages that were removed.
	/// </summary>
	public class PageRangeIdsEventArgs : PageRangeEventArgs
	{
		public PageRangeIdsEventArgs(int fromPage, int toPage)
			: base(fromPage, toPage)
		{
		}
	}

	/// <summary>
	/// Pages that an undo or redo put back.
	/// </summary>
	public class PagesRestoredEventArgs : EventArgs
	{
	}

	/// <summary>
	/// An error that the engine met while working on a document.
	/// </summary>
	public class ErrorOccurredEventArgs : EventArgs
	{
		public ErrorOccurredEventArgs(ErrorCode error)
		{
			Error = error;
		}

		public ErrorCode Error { get; }
	}

	/// <summary>
	/// A document state that an undo or redo restored, with the user data pushed with it.
	/// </summary>
	public class StateChangeEventArgs : EventArgs
	{
		public StateChangeEventArgs(Dictionary userData, bool backward)
		{
			UserData = userData;
			Backward = backward;
		}

		public Dictionary UserData { get; }

		public bool Backward { get; }
	}
}

namespace PDF
{
	/// <summary>
	/// A name of the document's name dictionary that was inserted, removed or changed, with the
	/// category of names it belongs to ("EmbeddedFiles", "JavaScript", …).
	/// </summary>
	public class NameDictionaryEventArgs : EventArgs
	{
		public NameDictionaryEventArgs(string category, string name)
		{
			Category = category;
			Name = name;
		}

		public string Category { get; }

		public string Name { get; }
	}
}
