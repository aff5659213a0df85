using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PDFCommon.NewFile;
using PDFCommon.Stamps.Data;
using PDFCommon.ViewModels;
using Xunit;
using Document = global::PDF.Document;
using IndexPathEventArgs = global::PDF.IndexPathEventArgs;
using IndexPathMoveEventArgs = global::PDF.IndexPathMoveEventArgs;
using Outline = global::PDF.Outline;

namespace OfficeSuite.Tests.PDF
{
    public class PdfCommonTests
    {
        [Fact]
        public void OutlineFollowsTheEnginesInsertMoveAndDeleteEvents()
        {
            // A document over the stand-in: its outline starts empty and the engine's events,
            // handed on by the document's observer, edit the tree by index paths.
            var document = new Document();
            Outline outline = document.Outline;
            var observer = new Document.Observer(document);

            observer.RaiseOutlineItemInserted(new IndexPathEventArgs(new[] { 0 }));
            observer.RaiseOutlineItemInserted(new IndexPathEventArgs(new[] { 1 }));
            observer.RaiseOutlineItemInserted(new IndexPathEventArgs(new[] { 0, 0 }));
            var first = outline.Cast<Outline.Item>().First();
            var second = outline.Cast<Outline.Item>().Last();
            var child = first.Cast<Outline.Item>().Single();

            observer.RaiseOutlineItemMoved(new IndexPathMoveEventArgs(new[] { 0, 0 }, new[] { 1 }));
            Assert.Equal(new[] { first, child, second }, outline.Cast<Outline.Item>());
            Assert.Empty(first.Cast<Outline.Item>());

            observer.RaiseOutlineItemMoved(new IndexPathMoveEventArgs(new[] { 2 }, new[] { 0, 0 }));
            observer.RaiseOutlineItemDeleted(new IndexPathEventArgs(new[] { 1 }));
            Assert.Equal(new[] { first }, outline.Cast<Outline.Item>());
            Assert.Equal(new[] { second }, first.Cast<Outline.Item>());
        }

        [Fact]
        public void ConvertOptionsLanguagePickTogglesAndClosesAtThree()
        {
            // The export's options dialog: picking a chosen language again drops it, and the
            // picker closes once three are chosen, kept in the order they were picked.
            var viewModel = new SelectConvertOptionsDialogViewModel(null);
            var languages = viewModel.AllLanguages;

            viewModel.SelectLanguageCommand.Execute(languages[5]);
            viewModel.SelectLanguageCommand.Execute(languages[5]);
            Assert.False(languages[5].IsSelected);
            Assert.Empty(viewModel.SelectedLanguages);

            foreach (var language in new[] { languages[2], languages[0], languages[1] })
                viewModel.SelectLanguageCommand.Execute(language);
            Assert.Equal(new[] { languages[2], languages[0], languages[1] }, viewModel.SelectedLanguages);
            Assert.False(viewModel.CanSelectLanguage);
        }

        [Fact]
        public void BookmarkTreeOpensANewBookmarkForEditingAndSelectsAMovedOne()
        {
            var document = new Document();
            Outline outline = document.Outline;
            var observer = new Document.Observer(document);
            observer.RaiseOutlineItemInserted(new IndexPathEventArgs(new[] { 0 }));
            observer.RaiseOutlineItemInserted(new IndexPathEventArgs(new[] { 1 }));
            var edited = new List<OutlineItemViewModel>();
            var first = new OutlineItemViewModel(null, outline.Cast<Outline.Item>().First(), edited.Add);
            var second = new OutlineItemViewModel(null, outline.Cast<Outline.Item>().Last(), edited.Add);

            observer.RaiseOutlineItemInserted(new IndexPathEventArgs(new[] { 0, 0 }));
            var added = Assert.Single(first.Children);
            Assert.Same(first.Item.Cast<Outline.Item>().Single(), added.Item);
            Assert.Equal(new[] { added }, edited);
            Assert.True(first.IsExpanded);

            // Moved under another parent: a remove and an add of the same item, which is selected
            // and not opened for editing again.
            observer.RaiseOutlineItemMoved(new IndexPathMoveEventArgs(new[] { 0, 0 }, new[] { 1, 0 }));
            Assert.Empty(first.Children);
            var moved = Assert.Single(second.Children);
            Assert.Same(added.Item, moved.Item);
            Assert.True(moved.IsSelected);
            Assert.Single(edited);
        }

        [Fact]
        public void NewFileNamesAreNumberedFromTheSecondAndAlwaysEndInPdf()
        {
            var formatter = new NewPDFFileNameFormatter("Report.docx");

            Assert.Equal("Report.pdf", formatter.Format(1));
            Assert.Equal("Report(2).pdf", formatter.Format(3));
            Assert.Throws<ArgumentException>(() => new NewPDFFileNameFormatter(""));
        }

        [Fact]
        public void OnlyTheFirstPageOfAnExpandedRangeCollapsesAndOnlyWideRangesExpand()
        {
            var range = new CombineFilesPageRange { ExpandableFirstPage = 3, ExpandablePagesCount = 5, FirstPage = 3, PagesCount = 5 };
            Assert.True(range.CanExpand);
            Assert.False(range.CanCollapse);

            range.PagesCount = 1;
            Assert.False(range.CanExpand);
            Assert.True(range.CanCollapse);

            range.FirstPage = 4;
            Assert.False(range.CanCollapse);
        }

        [Fact]
        public void StampHexPropertiesReadAsNumbersAndOpacityIsCapped()
        {
            Assert.Equal(0xFF8000u, new ContentObjectHexProperty { Value = "0x00FF8000" }.UIntValue);
            Assert.Equal(128.0 / 255, new ContentObjectHexProperty { Value = "0x80" }.AsOpacityValue, 6);
            Assert.Equal(1.0, new ContentObjectHexProperty { Value = "0x1FF" }.AsOpacityValue);

            var opacity = new ContentObjectHexProperty { AsOpacityValue = 0.5 };
            Assert.Equal("0x80", opacity.Value);
        }

        [Fact]
        public void SignaturesAreStoredUnderTheirOneLetterKeys()
        {
            var signature = JsonConvert.DeserializeObject<AndroidSignature>(
                "{\"a\":3,\"d\":\"ink\",\"e\":{\"x\":1.5,\"y\":2},\"f\":{\"x\":10,\"y\":20},\"h\":90}");

            Assert.Equal(3, signature.SeqNumber);
            Assert.Equal("ink", signature.ContentType);
            Assert.Equal(1.5, signature.LowerLeft.X);
            Assert.Equal(20, signature.UpperRight.Y);
            Assert.Equal(90, signature.Rotation);
            Assert.DoesNotContain("type", JsonConvert.SerializeObject(signature.LowerLeft));
        }

        [Fact]
        public void TheEditorAndTheModuleReadTheirOcrDataFromSeparateFolders()
        {
            var local = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            var environment = new PDFCommon.Environment(null, 0, "PDF") { IsEditor = true };
            Assert.Equal(System.IO.Path.Combine(local, @"Quarefen\PDFExtra\tessdata"), environment.TesseractDir);

            environment.IsEditor = false;
            Assert.Equal(System.IO.Path.Combine(local, @"Quarefen\OfficeSuite\tessdata"), environment.TesseractDir);
        }
    }
}
