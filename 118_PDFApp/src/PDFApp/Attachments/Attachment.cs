#nullable enable

using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using QuareFen.Logging;
using MiraLor.InstanceRunner;
using PDF.Controls.Annotations;

namespace PDFApp.Attachments
{
    public class Attachment
    {
        private FileAttachmentView? _view;

        public Attachment(FileAttachmentView view)
        {
            _view = view;
        }

        public Task SaveFileAsync(string path)
        {
            return Task.Run(() =>
            {
                Extract(path);
            });
        }

        public Task OpenFileAsync(string fullPath)
        {
            return Task.Run(() =>
            {
                Extract(fullPath);

                if (Path.GetExtension(fullPath).ToLower().Equals(".pdf"))
                {
                    Runner.OpenDocumentRevision(fullPath);
                }
                else
                {
                    Process.Start(fullPath);
                }
            });
        }

        private void Extract(string path)
        {
            using (var fileStream = new FileStream(path, FileMode.Create))
            {
                _view!.ExtractFile(fileStream);
            }
        }
    }
}
