/*
 * Lets an embedded file that belongs to a file-attachment annotation show and edit that
 * annotation's Contents as its description. The constructor finds the page by PageId, subscribes
 * to the page's AnnotationChanged event, and looks up the annotation by AnnotationId. It then
 * turns PageId into a page number for Location. Until Dispose removes the handler, the page's
 * event keeps a reference to this object.
 */
using PDF;
using PDF.Controls.Collections;
using System;
using System.Linq;

namespace PDFCommon.Attachments
{
    public class AnnotationAttachmentViewModel : AttachmentViewModel, IDisposable
    {
        private FileAttachmentAnnotation annotation;
        public AnnotationAttachmentViewModel(EmbeddedFileInfo fileInfo, PDF.Controls.PagedDocument document) : base(fileInfo, document)
        {
            // FindAnnotation also fills the page field and subscribes to its event, so it must run
            // before Dispose can unsubscribe.
            this.annotation = FindAnnotation();
            this.Location = document.GetPageNumber(this.PageId);
        }

        public override string Description => this.annotation.Contents; 

        private FileAttachmentAnnotation FindAnnotation()
        {            
            this.page = this.document.Pages.Where(p => p.Id == PageId).FirstOrDefault();

            this.page.AnnotationChanged += Page_AnnotationChanged;

            this.annotation = this.page.Annotations.Where(a => a.Id == AnnotationId).FirstOrDefault() as FileAttachmentAnnotation;            
            
            return this.annotation;            
        }

        protected override void SetDescription(string description)
        {            
            this.annotation.Contents = description;
        }

        /// <summary>
        /// Fires for a change to any annotation on the page, not just this one, so Description is
        /// re-read more often than it changes.
        /// </summary>
        private void Page_AnnotationChanged(object sender, AnnotationEventArgs e)
        {
            RaisePropertyChanged("Description");
        }

        private PDF.Page page;        
        private bool disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                this.page.AnnotationChanged -= Page_AnnotationChanged;
            }

            disposed = true;
        }
    }
}
