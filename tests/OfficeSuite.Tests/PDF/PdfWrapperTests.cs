using System;
using System.IO;
using Xunit;
using ContentRange = global::PDF.ContentRange;
using Document = global::PDF.Document;
using DocumentEnvironment = global::PDF.DocumentEnvironment;
using DocumentInfo = global::PDF.DocumentInfo;
using Error = global::PDF.Error;
using ErrorCode = global::PDF.ErrorCode;
using InkAnnotation = global::PDF.InkAnnotation;
using JSEventQueue = global::PDF.JSEventQueue;
using LinkAnnotation = global::PDF.LinkAnnotation;
using PageLabelStyle = global::PDF.PageLabelStyle;
using Permissions = global::PDF.Controls.Permissions;
using PopupAnnotation = global::PDF.PopupAnnotation;
using Utils = global::PDF.Utils;

namespace OfficeSuite.Tests.PDF
{
    // The wrapper of the PDF engine (083), on the engine's stand-in: it opens a PDF with its pages,
    // keeps the annotations drawn on them, saves it as it was opened, and answers the other calls that the wrapper checks with
    // -989, the engine's code for an unsupported operation.
    public class PdfWrapperTests
    {
        [Fact]
        public async System.Threading.Tasks.Task APdfOpensAsTheViewerOpensItWithItsPagesTheirSizesAndEveryPermission()
        {
            // PdfDocumentViewModel.OpenAsync's own calls (the view model holds WPF types, which Mono
            // doesn't load): the viewer's environment, its cache folder and PagedDocument.OpenAsync.
            string path = WriteTestPdf((200, 300), (400, 100));
            try
            {
                var document = await OpenAsTheViewerDoes(path);

                Assert.False(document.Document.RequiresPassword);
                Assert.Equal(2, document.Pages.Count);
                Assert.Equal(400, document.Pages[1].ContentWidth);
                Assert.Equal(100, document.Pages[1].ContentHeight);
                Assert.Equal(0, document.Outline.ChildCount);
                Assert.Null(document.OptionalContent);
                // Permitted to print and to take annotations; -1 is the restriction banner's "no restrictions"
                // (119's RestrictionsInfoBanderolHelper.ShouldDisplay).
                Assert.Equal(-1L, (long)document.Permissions);
                Assert.True(document.EffectivePermissions.HasFlag(Permissions.PrintHighQuality | Permissions.AnnotationsCreate | Permissions.FormFillIn));
                Assert.True(document.IsFormEmpty);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task SavingAnOpenedPdfToAnotherPathLeavesAFileThatOpensWithTheSamePages()
        {
            // Save As: PdfDocumentViewModel's plain save (no password, flattening or compression).
            string path = WriteTestPdf((200, 300), (400, 100));
            string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                var document = await OpenAsTheViewerDoes(path);
                await document.SaveAsync(target, false, System.Threading.CancellationToken.None, null);

                var saved = await OpenAsTheViewerDoes(target);
                Assert.Equal(2, saved.Pages.Count);
                Assert.Equal(new[] { 400.0, 100.0 }, new[] { saved.Pages[1].ContentWidth, saved.Pages[1].ContentHeight });
            }
            finally
            {
                File.Delete(path);
                File.Delete(target);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task TurningTheViewTurnsEveryPageAndMapsItsCornersOntoTheView()
        {
            // View › Rotate: 024's PDFMainWindow adds 90 degrees to the document's rotation.
            string path = WriteTestPdf((200, 300));
            try
            {
                var document = await OpenAsTheViewerDoes(path);
                var page = document.Pages[0];
                int sizeChanges = 0;
                page.SizeChanged += (sender, e) => sizeChanges++;

                document.Document.Rotation += 90;

                Assert.Equal(1, sizeChanges);
                Assert.Equal(new[] { 300.0, 200.0 }, new[] { page.ContentWidth, page.ContentHeight });
                // Shown at half size: the page's lower left corner is the view's top left, its upper left the top right.
                var transform = page.MakeTransformMappingContentToRect(0, 0, 150, 100);
                Assert.Equal(new global::PDF.Point(0, 0), transform.ConvertPoint(new global::PDF.Point(0, 0)));
                Assert.Equal(new global::PDF.Point(150, 0), transform.ConvertPoint(new global::PDF.Point(0, 300)));
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static System.Threading.Tasks.Task<global::PDF.Controls.PagedDocument> OpenAsTheViewerDoes(string path)
        {
            return global::PDF.Controls.PagedDocument.OpenAsync(path, DocumentEnvironment.CreateEnvironment(
                new PDFCommon.Environment(System.Windows.Threading.Dispatcher.CurrentDispatcher, 134217728, "PDF"), Path.GetTempPath(), false));
        }

        private static string WriteTestPdf(params (double Width, double Height)[] pages)
        {
            var builder = new UglyToad.PdfPig.Writer.PdfDocumentBuilder();
            foreach (var page in pages)
                builder.AddPage(page.Width, page.Height);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(path, builder.Build());
            return path;
        }

        [Fact]
        public void PageLabelsReadAsThePdfNumbersThemAfterTheirPrefix()
        {
            // The page labels dialog previews a new range's labels this way.
            Assert.Equal("A-27", Document.GetPageLabel("A-", 27, PageLabelStyle.Decimal));
            Assert.Equal("MCMXCIV", Document.GetPageLabel(null, 1994, PageLabelStyle.UppercaseRoman));
            Assert.Equal("xiv", Document.GetPageLabel("", 14, PageLabelStyle.LowercaseRoman));
            Assert.Equal("Z", Document.GetPageLabel(null, 26, PageLabelStyle.UppercaseLetter));
            Assert.Equal("bb", Document.GetPageLabel(null, 28, PageLabelStyle.LowercaseLetter));
            Assert.Equal("Cover", Document.GetPageLabel("Cover", 3, PageLabelStyle.None));
        }

        [Fact]
        public void PdfDatesAreReadInUtcWithTheirOffsetAndMayStopAfterTheYear()
        {
            // The file menu's info page shows the creation and modification dates this way; a
            // date that it cannot read is shown as the file holds it.
            Assert.Equal(new DateTime(2023, 1, 2, 1, 4, 5, DateTimeKind.Utc), DocumentInfo.TryParseDate("D:20230102030405+02'00'"));
            Assert.Equal(new DateTime(2023, 1, 2, 8, 34, 5, DateTimeKind.Utc), DocumentInfo.TryParseDate("D:20230102030405-05'30'"));
            Assert.Equal(new DateTime(2023, 1, 2, 3, 4, 5, DateTimeKind.Utc), DocumentInfo.TryParseDate("D:20230102030405Z"));
            Assert.Equal(new DateTime(2023, 1, 1, 0, 0, 0, DateTimeKind.Utc), DocumentInfo.TryParseDate("D:2023"));
            Assert.Throws<FormatException>(() => DocumentInfo.TryParseDate("D:20230102030405 GMT"));
            Assert.Throws<FormatException>(() => DocumentInfo.TryParseDate("yesterday"));
        }

        [Fact]
        public void ADocumentOnTheStandInHasNoInfoEntriesAndSettingOneEndsInTheEnginesError()
        {
            var document = new global::PDF.Controls.PagedDocument(new global::PDF.Document());

            Assert.Null(document.DocumentInfo.GetTitle());
            Assert.Null(document.DocumentInfo.Keywords);
            Assert.False(document.CanUndo);
            var error = Assert.Throws<Error>(() => document.SetTitle("Annual report"));
            Assert.Equal(ErrorCode.NotSupported, (ErrorCode)error.Code);
        }

        [Fact]
        public void StartingTheJavaScriptQueueEndsInTheEnginesUnsupportedError()
        {
            var error = Assert.Throws<Error>(() => JSEventQueue.Create(null, new string[0], null, false));

            Assert.Equal(ErrorCode.NotSupported, (ErrorCode)error.Code);
        }

        [Fact]
        public unsafe void AddingATextBlockToAPagesContentEndsInTheEnginesUnsupportedError()
        {
            var layout = new global::PDF.PageLayout((global::PDF.CPdfPageLayout*)null);

            var error = Assert.Throws<Error>(() => layout.InsertTextBlock(new global::PDF.Point(72, 700), new global::PDF.RichTextStyle()));
            Assert.Equal(ErrorCode.NotSupported, (ErrorCode)error.Code);
        }

        [Fact]
        public void CancellationCodeIsNoErrorButACancellation()
        {
            Error.ThrowIfError(0);
            Error.ThrowIfError(-984);
            Error.ThrowIfCancelled(-989);

            Assert.Throws<OperationCanceledException>(() => Error.ThrowIfCancelled(-984));
            Assert.Equal(-989, Assert.Throws<Error>(() => Error.ThrowIfError(-989)).Code);
        }

        [Fact]
        public void NegativeContentRangeIsRejectedAndEmptyOneAccepted()
        {
            var range = new ContentRange();
            range.Length = 0;

            Assert.Equal(-996, Assert.Throws<Error>(() => range.Offset = -1).Code);
            Assert.Equal(-996, Assert.Throws<Error>(() => range.Length = -1).Code);
        }

        [Fact]
        public void UriFragmentIsReadAsANumberOrZero()
        {
            Assert.Equal(12, Utils.ParseIntFromUriFragment(new Uri("file:///a.pdf#12")));
            Assert.Equal(0, Utils.ParseIntFromUriFragment(new Uri("file:///a.pdf#x")));
            Assert.Equal(0, Utils.ParseIntFromUriFragment(new Uri("file:///a.pdf")));
        }

        [Fact]
        public void EncodedStringEndsInOneZeroByte()
        {
            byte[] bytes = Utils.EncodeStringWithDefaultEncoding("ab");

            Assert.Equal(new byte[] { (byte)'a', (byte)'b', 0 }, bytes);
        }

        [Fact]
        public unsafe void AnnotationWrappersAreEqualOnlyOverTheSameAnnotationAndType()
        {
            var popup = new PopupAnnotation(null, null);

            Assert.True(popup.Equals(new PopupAnnotation(null, null)));
            Assert.False(popup.Equals(new LinkAnnotation(null, null)));
        }

        [Fact]
        public async System.Threading.Tasks.Task AnAnnotationDrawnOnAPageStaysOnItWithItsBoxAndTheValuesItIsGiven()
        {
            // 065's insertion editor adds the annotation at the press and drags its box; the new annotation's editor view
            // model gives it the author and the default colour and border; a free-draw stroke fills an ink annotation.
            string path = WriteTestPdf((200, 300));
            try
            {
                var document = await OpenAsTheViewerDoes(path);
                var page = document.Pages[0];

                var square = (global::PDF.SquareAnnotation)page.AddAnnotation(global::PDF.AnnotationType.Square, 50, 60, 50, 60);
                page.SetAnnotationRect(square, new global::PDF.Rect(new global::PDF.Point(150, 120), new global::PDF.Point(50, 60)));
                square.Title = "Ann";
                square.BorderWidth = 2;
                square.SetColor(255, 0, 0);
                var ink = (InkAnnotation)page.AddAnnotation(global::PDF.AnnotationType.Ink, 10, 10, 10, 10);
                ink.MoveTo(new global::PDF.Point(10, 10));
                ink.AddPoint(new global::PDF.Point(20, 15));

                Assert.Equal(new global::PDF.Annotation[] { square, ink }, page.Annotations);
                Assert.Equal(new global::PDF.Rect(new global::PDF.Point(50, 60), new global::PDF.Point(150, 120)), page.AnnotationRect(square));
                Assert.Equal("Ann", ((global::PDF.SquareAnnotation)page.Annotations[0]).Title);
                Assert.Equal(2, square.BorderWidth);
                Assert.Equal(new global::PDF.Rgb(255, 0, 0), square.Color);
                Assert.True(square.HasReservedId);
                Assert.NotEqual(square.Id, ink.Id);
                Assert.False(ink.IsEmpty);

                page.RemoveAnnotation(square, true);
                Assert.Equal(new global::PDF.Annotation[] { ink }, page.Annotations);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
