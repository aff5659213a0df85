/*
 * Exposes a paragraph alignment property to the UI through an alignment editor created from the
 * editor view. Reading Alignment builds a property view model whose apply callback clears table
 * info when the editor reports a change. It then sends the editor's values back through the
 * document's async change command. Update resets and refreshes the editor, then reloads the
 * properties.
 */
using System;
using System.Threading.Tasks;
using quarefen.wordbe;

namespace WordApp.DocProperties
{
	public class AlignmentViewModel : BasePropertiesViewModel, IDisposable, IPropertyUpdateCollection
	{
		private EditorView _editor;

		private AlignmentEditor _alignmentEditor;

		private IntPropertyViewModel _alignment;

		private bool disposedValue;

		/// <summary>
		/// Built on first access from the editor's alignment value at that moment, so it needs the
		/// alignment editor still present.
		/// </summary>
		public IntPropertyViewModel Alignment => _alignment ?? (_alignment = new IntPropertyViewModel("Alignment", this, ApplyAlignment, _alignmentEditor.alignment, CanApplyProperty));

		public AlignmentViewModel(WordDocumentViewModel documentViewModel, EditorView editor, bool readOnlyStartPosProperties = true)
			: base(documentViewModel)
		{
			_editor = editor;
			_alignmentEditor = editor.createAlignmentEditor(readOnlyStartPosProperties);
		}

		private async void ApplyAlignment()
		{
			if (_alignmentEditor.isChanged())
			{
				_documentViewModel?.ActiveEditingViewModel?.ClearTableInfos();
			}
			await ApplyAlignmentTask();
		}

		public async Task ApplyAlignmentTask()
		{
			await CallAsyncAction(delegate
			{
				_editor.applyAlignmentProperties(_alignmentEditor);
			});
		}

		private async Task CallAsyncAction(Action action)
		{
			await _documentViewModel.callAsyncTask(action, CommandTypeFlags.ChangeCommand, "ApplyParagraphPropertiesAsynTask");
		}

		public void ReleaseAlignmentEditor()
		{
			_alignmentEditor?.Dispose();
			// Nulling the field makes a repeated release do nothing, because of the
			// null-conditional Dispose.
			_alignmentEditor = null;
		}

		public void Update()
		{
			_alignmentEditor.resetProperties();
			_editor.refreshAlignmentEditor(_alignmentEditor);
			UpdateProperties();
		}

		protected virtual void Dispose(bool disposing)
		{
			// The flag makes the release run once, whether Dispose is called directly or from the
			// finalizer.
			if (!disposedValue)
			{
				ReleaseAlignmentEditor();
				disposedValue = true;
			}
		}

		~AlignmentViewModel()
		{
			Dispose(disposing: false);
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		public bool CanExecute()
		{
			return true;
		}
	}
}
