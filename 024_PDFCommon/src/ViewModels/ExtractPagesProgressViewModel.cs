using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using MiraLor;
using MiraLor.Cloud;
using PDF;
using PDF.Controls;

namespace PDFCommon.ViewModels
{
    /// <summary>
    /// Extracts the pages of the ranges (one-based, inclusive) into a new PDF file in the temp
    /// folder, TempFilePath: a copy of the document from which every other page is removed.
    /// </summary>
    public class ExtractPagesProgressViewModel : OperationViewModel
    {
        private readonly IEnumerable<PageRange> pageRanges;
        private readonly PagedDocument document;

        public ExtractPagesProgressViewModel(IEnumerable<PageRange> pageRanges, PagedDocument document)
        {
            this.pageRanges = pageRanges;
            this.document = document;
        }

        public string TempFilePath { get; private set; }

        public override async Task StartAsync()
        {
            Title = EldaNix.ApplicationName;
            var tokenSource = CreateNewCancellationToken();
            string tempFolder = Path.GetTempPath();
            string copyPath = Path.Combine(tempFolder, Guid.NewGuid() + ".pdf");
            await document.SaveCopyAsync(copyPath, tokenSource.Token);
            try
            {
                var environment = DocumentEnvironment.CreateEnvironment(PDFApplication.Environment, tempFolder, false);
                using (Document copy = await Document.OpenAsync(copyPath, environment, tokenSource.Token))
                {
                    copy.RemovePages(PagesToRemove(copy.PageCount));
                    string tempFilePath = Path.Combine(tempFolder, Guid.NewGuid() + ".pdf");
                    await copy.SaveAsync(tempFilePath, false, false, tokenSource.Token, new Progress<float>(p => Progress = (int)(100 * p)));
                    TempFilePath = tempFilePath;
                }
            }
            finally
            {
                File.Delete(copyPath);
            }
        }

        /// <summary>The zero-based ranges of the pages outside the ranges to extract.</summary>
        private IEnumerable<PageRange> PagesToRemove(int pageCount)
        {
            var kept = new HashSet<int>(pageRanges.SelectMany(r => Enumerable.Range(Math.Min(r.PageFrom, r.PageTo), Math.Abs(r.PageTo - r.PageFrom) + 1)));
            return Enumerable.Range(1, pageCount).Where(page => !kept.Contains(page)).Select(page => new PageRange(page - 1, page - 1)).ToList();
        }
    }
}
