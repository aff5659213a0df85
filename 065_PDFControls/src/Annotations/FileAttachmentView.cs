/*
 * Exposes a file attachment annotation's file specification and icon name through its view, and
 * embeds a file from disk into the page's document. The embedded specification is stored on the
 * annotation only once the asynchronous embed finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Versioning;

namespace PDF.Controls.Annotations
{
    public class FileAttachmentView : NamedAnnotationView
    {
        public PDF.FileSpecification FileSpecification
        {
            get { return (this.Annotation as PDF.FileAttachmentAnnotation).FileSpecification; }
            set { (this.Annotation as PDF.FileAttachmentAnnotation).FileSpecification = value; }
        }

        public override String IconCategory => "FileAttachment";

        public override String IconName
        {
            get { return (this.Annotation as PDF.FileAttachmentAnnotation).Name; }
            set
            {
                (this.Annotation as PDF.FileAttachmentAnnotation).Name = value;
                // Invalidates the content so the rendered icon follows the new name.
                InvalidateContent();
            }
        }

        [SupportedOSPlatform("windows10.0.10240")]
        public async Task AttachFileAsync(String path, CancellationToken cancellationToken, IProgress<double> progress = null)
        {
            PDF.Document document = this.Page.Document;
            PDF.FileAttachmentAnnotation annotation = this.Annotation as PDF.FileAttachmentAnnotation;
            // The platform operation becomes a Task so the token and progress reporter take
            // effect; an embed that fails or is cancelled leaves the existing specification
            // untouched.
            annotation.FileSpecification = await document.EmbedFileAsync(path).AsTask<PDF.FileSpecification, double>(cancellationToken, progress);
        }
    }
}
