using System;
using System.Globalization;
using System.Text;
using System.Threading;
using PDF.Controls.Packaging;
using Xunit;

namespace OfficeSuite.Tests.PDF
{
    public class PdfContentStreamWriterTests
    {
        private static string Text(PdfContentStreamWriter writer)
        {
            return Encoding.ASCII.GetString(writer.GetBytes()).Replace(Environment.NewLine, "\n");
        }

        [Fact]
        public void PathIsWrittenAsOperatorsInCallOrderWithTwoDecimals()
        {
            var writer = new PdfContentStreamWriter();
            writer.SaveState();
            writer.LineWidth = 0.75;
            writer.MoveTo(10, 20.456);
            writer.LineTo(30.5, 40);
            writer.CurveTo(1, 2, 3, 4, 5, 6);
            writer.StrokePath();
            writer.RestoreState();

            Assert.Equal("q\n0.75 w\n10.00 20.46 m\n30.50 40.00 l\n1.00 2.00 3.00 4.00 5.00 6.00 c\nS\nQ\n", Text(writer));
        }

        [Fact]
        public void NumbersKeepTheDecimalPointUnderACommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var writer = new PdfContentStreamWriter();
                writer.LineWidth = 1.5;
                writer.LineTo(0.5, 2);

                Assert.Equal("1.5 w\n0.50 2.00 l\n", Text(writer));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LineCapsAndFillRulesGiveThePdfOperators()
        {
            var writer = new PdfContentStreamWriter();
            writer.LineCap = LineCap.Butt;
            writer.LineCap = LineCap.Round;
            writer.LineCap = LineCap.ProjectingSquare;
            writer.FillPath();
            writer.FillPath(evenOdd: true);
            writer.FillAndStrokePath();
            writer.FillAndStrokePath(evenOdd: true);
            writer.SkipPath();
            writer.GraphicState = "GS0";
            writer.Do("Im1");

            Assert.Equal("0 J\n1 J\n2 J\nf\nf*\nB\nB*\nn\n/GS0 gs\n/Im1 Do\n", Text(writer));
        }
    }
}
