/*
 * Stub new-file section for the PDF home screen: it has no templates, reports them as already
 * loaded and finishes initialization at once.
 */
using System.Threading.Tasks;
using MiraLor;

namespace PDFCommon.ViewModels.FileMenu
{
    public class PdfFileMenuNewFileViewModel : IFileMenuHomeScreenNew
    {
        public bool IsHomeScreen { get; set; }

        public bool TemplatesLoaded { get; } = true;

        public Task InitializeTemplatesAsync()
        {
            return Task.CompletedTask;
        }
    }
}
