using global::PDF.Controls;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xunit;
using Document = global::PDF.Document;
using PageRangeEventArgs = global::PDF.PageRangeEventArgs;
using PageRangeIdsEventArgs = global::PDF.PageRangeIdsEventArgs;
using Destination = global::PDF.Destination;
using Matrix = global::PDF.Matrix;
using Point = global::PDF.Point;

namespace OfficeSuite.Tests.PDF
{
    public class PdfControlsTests
    {
        [Fact]
        public void NavigationGoesBackAndForwardAndANewDestinationDropsTheForwardOnes()
        {
            var history = new NavigationHistory();
            Destination first = new Destination(), second = new Destination(), third = new Destination();

            history.Push(first);
            history.Push(second);
            history.Push(second);
            history.MoveBack();
            Assert.Same(first, history.Destination);
            Assert.False(history.CanMoveBack);
            Assert.True(history.CanMoveForward);

            history.Push(third);
            Assert.False(history.CanMoveForward);
            history.MoveBack();
            Assert.Same(first, history.Destination);
            history.MoveForward();
            Assert.Same(third, history.Destination);
        }

        [Fact]
        public void PagePointsAreMovedByTheTranslationAndVectorsOnlyScaledAndTurned()
        {
            // A quarter turn with a move by (10, 20): (x, y) goes to (-y + 10, x + 20).
            var turn = new Matrix(0, 1, -1, 0, 10, 20);

            Point point = turn.ConvertPoint(new Point(2, 3));
            Point byOperator = new Point(2, 3) * turn;
            Point vector = turn.ConvertVector(new Point(2, 3));

            Assert.Equal(7, point.x);
            Assert.Equal(22, point.y);
            Assert.Equal(point.x, byOperator.x);
            Assert.Equal(point.y, byOperator.y);
            Assert.Equal(-3, vector.x);
            Assert.Equal(2, vector.y);
        }

        [Fact]
        public void APagedDocumentFollowsThePageAndInfoChangesTheEngineReports()
        {
            // A document over the stand-in has no pages; the page events that its observer hands
            // on reach the viewer's page list, which the view and the page bindings listen to, and a
            // change of the info dictionary reaches the document's listeners.
            var paged = new PagedDocument(new Document());
            var observer = new Document.Observer(paged.Document);
            var changes = new List<NotifyCollectionChangedAction>();
            var labels = new List<PageRangeEventArgs>();
            paged.Pages.CollectionChanged += (s, e) => changes.Add(e.Action);
            paged.Pages.LabelsChanged += (s, e) => labels.Add(e);
            int infoChanges = 0;
            paged.DocumentInfoChanged += (s, e) => infoChanges++;

            Assert.Equal(0, paged.Pages.Count);
            observer.RaisePagesInserted(new PageRangeEventArgs(0, 2));
            observer.RaisePagesRemoved(new PageRangeIdsEventArgs(1, 1));
            var range = new PageRangeEventArgs(0, 1);
            observer.RaisePageLabelsChanged(range);
            observer.RaiseDocumentInfoChanged();

            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove }, changes.ToArray());
            Assert.Same(range, Assert.Single(labels));
            Assert.Equal(1, infoChanges);
        }

        [Fact]
        public async System.Threading.Tasks.Task DeletingAllAnnotationsOfADocumentTheEngineGivesNoPagesEndsAndPutsInteractiveFeaturesBack()
        {
            // The ribbon's "delete all annotations" runs this operation on the document's pages.
            var paged = new PagedDocument(new Document());
            bool before = paged.Document.InteractiveFeaturesEnabled;

            await new DeleteAllAnnotationsOperation(paged.Pages).Start();

            Assert.Equal(before, paged.Document.InteractiveFeaturesEnabled);
        }

        [Fact]
        public void APageTheEngineCannotLoadIsNullButCountsAsLoaded()
        {
            // The comments list and the page operations ask for a page, then wait only while it is
            // not loaded: a page that the engine fails to give must not keep them waiting.
            var pages = new PagedDocument(new Document()).Pages;

            Assert.False(pages.IsLoaded(0));
            Assert.Null(pages[0]);
            Assert.True(pages.IsLoaded(0));
            Assert.Equal(-1, pages.IndexOf(null));
        }

        [Fact]
        public void ASearchFromAPageOutsideTheDocumentIsRejected()
        {
            var search = new SearchResultsIterator(new PagedDocument(new Document()).Pages);

            Assert.Throws<System.IndexOutOfRangeException>(() => search.Reset(0, "text", SearchFlags.MatchCase));
        }

        [Fact]
        public async System.Threading.Tasks.Task CopyingTheSelectedTextOfADocumentTheEngineGivesNoPagesGivesNoText()
        {
            var copy = new ExtractTextOperation(new PagedDocument(new Document()).Pages, 0, 3, 0, 10);

            await copy.Start();

            Assert.Equal(string.Empty, copy.Text);
        }

        [Fact]
        public void InsertedPagesComeAsNewUnloadedItemsAndLoadedPagesMoveWithTheChanges()
        {
            // The comments list and the document view model follow pages by Add and Remove.
            var paged = new PagedDocument(new Document());
            var observer = new Document.Observer(paged.Document);
            var pages = paged.Pages;
            var events = new List<NotifyCollectionChangedEventArgs>();
            pages.CollectionChanged += (s, e) => events.Add(e);
            Assert.Null(pages[1]);

            observer.RaisePagesInserted(new PageRangeEventArgs(0, 1));
            Assert.True(pages.IsLoaded(3));
            Assert.False(pages.IsLoaded(1));
            Assert.Equal(0, events[0].NewStartingIndex);
            Assert.Equal(new object[] { null, null }, events[0].NewItems);

            observer.RaisePagesRemoved(new PageRangeIdsEventArgs(2, 3));
            Assert.False(pages.IsLoaded(3));
            Assert.False(pages.IsLoaded(1));
            Assert.Equal(2, events[1].OldStartingIndex);
            Assert.Equal(2, events[1].OldItems.Count);
        }

        [Fact]
        public void TheCommentsListFollowsPagesTheEngineInsertsAndRemoves()
        {
            // The comments list handles Add, Remove and Replace and throws on any other change.
            var paged = new PagedDocument(new Document());
            var observer = new Document.Observer(paged.Document);
            var comments = new global::PDF.Controls.Collections.CommentsCollection { Pages = paged.Pages };

            observer.RaisePagesInserted(new PageRangeEventArgs(0, 2));
            observer.RaisePagesRemoved(new PageRangeIdsEventArgs(1, 1));

            Assert.Empty(comments);
        }

        [Fact]
        public async System.Threading.Tasks.Task MeasuringADocumentTheEngineCannotSaveEndsInItsErrorAndLeavesNoTemporaryCopy()
        {
            // The compress and flatten dialogs measure the document by saving a copy into its temporary folder.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(dir);
            try
            {
                var error = await Assert.ThrowsAsync<global::PDF.Error>(
                    () => new PagedDocument(new Document()).CalcSizeAsync(dir, System.Threading.CancellationToken.None));

                Assert.Equal(global::PDF.ErrorCode.NotSupported, (global::PDF.ErrorCode)error.Code);
                Assert.Empty(System.IO.Directory.GetFiles(dir));
            }
            finally
            {
                System.IO.Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AnExportedFontIsNamedByItsFileWithTheFaceOfACollectionAsFragment()
        {
            // The XPS export embeds each installed font once, keyed by this name.
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cambria.ttc");

            Assert.Equal(new System.Uri(path), SystemFontSelector.MakeFontUri(path, 0));
            Assert.Equal("", SystemFontSelector.MakeFontUri(path, -1).Fragment);
            Assert.Equal("#2", SystemFontSelector.MakeFontUri(path, 2).Fragment);
            Assert.Equal(new System.Uri(path).LocalPath, SystemFontSelector.MakeFontUri(path, 2).LocalPath);
        }
    }
}
