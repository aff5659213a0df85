using System;
using System.ComponentModel;
using PDF.Controls.Collections;

namespace PDF.Controls
{
	/// <summary>
	/// A document as the viewer shows it: the wrapper's Document and the list of its pages.
	/// The document's own changes are passed on to the viewer's bindings.
	/// </summary>
	public partial class PagedDocument : INotifyPropertyChanged
	{
		private readonly PagesCollection mPages;

		public PagedDocument(Document document)
		{
			Document = document ?? throw new ArgumentNullException(nameof(document));
			mPages = new PagesCollection(document);
			document.PropertyChanged += OnDocumentPropertyChanged;
			document.SignaturesChanged += (sender, e) =>
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSigned)));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SignaturesStatus)));
			};
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Raised when the engine reports that the document's info dictionary changed.</summary>
		public event EventHandler DocumentInfoChanged;

		public Document Document { get; }

		public PagesCollection Pages => mPages;

		public Outline Outline => Document.Outline;

		public NameDictionary NameDictionary => Document.NameDictionary;

		public DocumentInfo DocumentInfo => Document.DocumentInfo;

		public bool IsSigned => Document.IsSigned;

		public bool IsModified => Document.IsModified;

		public bool IsProcessingScript => Document.IsProcessingScript;

		public Permissions Permissions => Document.Permissions;

		public Permissions EffectivePermissions => Document.EffectivePermissions;

		/// <summary>The handler the document is encrypted with; null when it is not encrypted.</summary>
		public SecurityHandler LoadSecurityHandler() => Document.LoadSecurityHandler();

		/// <summary>Records the document's current state as a change, so that it reads as modified.</summary>
		public void MarkState(bool disableUndo) => Document.PushState(disableUndo);

		/// <summary>
		/// Undoes the changes made since the state stateId (a CurrentStateId read before them), as far
		/// as the undo history goes: the window does it when a signing that changed the document fails.
		/// </summary>
		public void RollBackState(int stateId)
		{
			while (Document.CurrentStateId != stateId && Document.CanUndo)
				Document.Undo();
		}

		private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Document.DocumentInfo))
				DocumentInfoChanged?.Invoke(this, EventArgs.Empty);
			PropertyChanged?.Invoke(this, e);
		}
	}
}
