using MiraLor;
using PDF;
using PDF.Controls;
using PDF.Controls.Collections;
using Prism.Mvvm;

namespace PDFCommon.Attachments
{
    /// <summary>
    /// One file of the attachments panel: a document-level embedded file (AnnotationAttachmentViewModel
    /// is the one behind a file-attachment annotation). Its properties are the panel's sort keys
    /// (SortBy).
    /// </summary>
    public class AttachmentViewModel : BindableBase
    {
        private readonly EmbeddedFileInfo fileInfo;
        protected readonly PagedDocument document;

        public AttachmentViewModel(EmbeddedFileInfo fileInfo, PagedDocument document)
        {
            this.fileInfo = fileInfo;
            this.document = document;
        }

        public FileSpecification FileSpecification => fileInfo.FileSpecification;

        /// <summary>The name in the document's embedded files; null for an annotation's file.</summary>
        public string Name => fileInfo.Name;

        public ObjectId PageId => fileInfo.PageId;

        public ObjectId AnnotationId => fileInfo.AnnotationId;

        public virtual string Description => FileSpecification?.Description;

        public string ModificationTime => FileSpecification?.ModificationTime;

        public int? Size => FileSpecification?.Size;

        /// <summary>The page number of an annotation's file; 0 for a document-level file.</summary>
        public int Location { get; protected set; }

        /// <summary>Asks for the new description and writes it into the document.</summary>
        public void EditDescription()
        {
            var dialog = new InputDialog { UserInput = Description, InputLabel = FileSpecification?.Name };
            if (dialog.ShowDialog() == true)
            {
                SetDescription(dialog.UserInput);
                RaisePropertyChanged(nameof(Description));
            }
        }

        protected virtual void SetDescription(string description)
        {
            FileSpecification.Description = description;
        }
    }
}
