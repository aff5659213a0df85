using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using MiraLor;
using MiraLor.Cloud;
using OfficeSuite.Localization;

namespace PDFCommon.ViewModels
{
    /// <summary>
    /// Duplicates the selected page ranges (0-based, both ends included, as the window's GetRanges
    /// gives them): their copies go in, in order, right after the last page of the last range. A
    /// cancelled or failed copy rolls the document back to the state before it.
    /// </summary>
    public class DuplicatePagesProgressViewModel : OperationViewModel
    {
        private readonly IList<PageRange> pageRanges;
        private readonly PdfDocumentViewModel model;

        public DuplicatePagesProgressViewModel(IList<PageRange> pageRanges, PdfDocumentViewModel model)
        {
            this.pageRanges = pageRanges;
            this.model = model;
        }

        public override async Task StartAsync()
        {
            Title = EldaNix.ApplicationName;
            Text = LocalizersRegistry.Localize("ImportingPagesMessage");
            var cts = CreateNewCancellationToken();
            var document = model.Document.Document;
            int stateId = document.CurrentStateId;

            // The wrapper's ranges are 1-based.
            var ranges = pageRanges.Select(r => new PageRange(r.PageFrom + 1, r.PageTo + 1)).ToList();
            int destination = pageRanges.Last().PageTo + 1;
            var progress = new Progress<float>(p => Progress = (int)(p * 100));

            try
            {
                await Task.Run(() => document.ImportPages(document, ranges, destination, false, cts.Token, progress), cts.Token);
            }
            catch
            {
                model.Document.RollBackState(stateId);
                throw;
            }
        }
    }
}
