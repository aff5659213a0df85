/*
 * Holds one embedded-file entry for display: its file specification, plus either a name-dictionary
 * key or the page and annotation ids it came from. Each internal setter stores the value and
 * raises PropertyChanged. It raises the event even when the new value equals the old one.
 */
using System.ComponentModel;
using System.Security;
using PDF;

namespace PDF.Controls.Collections
{
	public class EmbeddedFileInfo : INotifyPropertyChanged
	{
		private FileSpecification mFileSpecification;
		private ObjectId mPageId;
		private ObjectId mAnnotationId;
		private string mName;

		/// <summary>
		/// Replaced in place when an annotation's attachment changes, so bound views see the new
		/// specification without a collection event.
		/// </summary>
		public FileSpecification FileSpecification
		{
			get => mFileSpecification; internal set { mFileSpecification = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FileSpecification))); }
		}

		public ObjectId PageId
		{
			get => mPageId; internal set { mPageId = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PageId))); }
		}

		public ObjectId AnnotationId
		{
			get => mAnnotationId; internal set { mAnnotationId = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AnnotationId))); }
		}

		public string Name
		{
			get => mName; internal set { mName = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); }
		}
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
