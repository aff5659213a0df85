using System;
using MiraLor.FileSystemInteractions.NewFileNameFormatters;
using Xunit;

namespace OfficeSuite.Tests.AppFramework
{
    /// <summary>
    /// The names given to new files and to saved versions of a file.
    /// </summary>
    public class NewFileNameFormatterTests
    {
        [Fact]
        public void NewFileGetsItsIndexAfterTheName()
        {
            Assert.Equal("Document 3.docx", new NewFileNameFormatter("Document.docx", ".docx").Format(3));
        }

        [Fact]
        public void CustomNameIsBareForTheFirstFile()
        {
            var formatter = new CustomNameFileFromatter("Report", ".xlsx");

            Assert.Equal("Report.xlsx", formatter.Format(1));
            Assert.Equal("Report 2.xlsx", formatter.Format(2));
        }

        [Fact]
        public void VersionNameCountsFromOne()
        {
            Assert.Equal("[Version 1]Report.docx", new VersionNameBuilder().Build(0, "Report.docx"));
        }

        [Fact]
        public void MissingNameOrExtensionIsRefused()
        {
            Assert.Throws<ArgumentException>(() => new NewFileNameFormatter("", ".docx"));
            Assert.Throws<ArgumentException>(() => new NewFileNameFormatter("Document", null));
            Assert.Throws<ArgumentNullException>(() => new VersionNameBuilder().Build(1, null));
        }
    }
}
