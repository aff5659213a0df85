/*
 * Combines the text, editor, hyperlink, find/replace and spellcheck contracts with notes hit
 * testing, rendering, index selection and height.
 */
using MiraLor.Input;
using System.Windows;
using System.Windows.Media;
namespace PowerPoint
{
	public interface IViewModelNotes : IViewModelText, IViewModelBase, ITextEditor, IViewModelHyperlink, IViewModelFindReplace, IViewModelSpellcheck
	{
		void NotesHit(Point point, int hitCount);

		/// <summary>
		/// Because neededPixelHeight is passed by ref, the implementation can pass a height back to
		/// the caller.
		/// </summary>
		ImageSource DrawNotes(Size s, double verticalOffset, ref int neededPixelHeight, ImageSource cache, double additionotenalScale, bool ignoreLeftMargin);

		void SetNotesIndex(int idx);

		GridLength NotesHeight { get; set; }

		event System.EventHandler SelectedNotesChanged;
	}
}
