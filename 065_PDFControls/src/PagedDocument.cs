using System;
using System.ComponentModel;
using PDF.Controls.Collections;

namespace PDF.Controls
{
	/// <summary>
	/// A document as the viewer shows it: the wrapper's Document and the list of its pages.
	/// The document's own changes are passed on to the viewer's bindings.
	/// </summary>
	public class PagedDocument : INotifyPropertyChanged
	{
		private readonly PagesCollection mPages;

		public PagedDocument(Document document)
		{
			Document = document ?? throw new ArgumentNullException(nameof(document));
			mPages = new PagesCollection(document);
			document.PropertyChanged += (sender, e) => PropertyChanged?.Invoke(this, e);
			document.SignaturesChanged += (sender, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSigned)));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public Document Document { get; }

		public PagesCollection Pages => mPages;

		public Outline Outline => Document.Outline;

		public DocumentInfo DocumentInfo => Document.DocumentInfo;

		public bool IsSigned => Document.IsSigned;

		public bool IsModified => Document.IsModified;

		public bool IsProcessingScript => Document.IsProcessingScript;

		public Permissions Permissions => Document.Permissions;

		public Permissions EffectivePermissions => Document.EffectivePermissions;
	}
}
