using System;
using System.IO;
using PDFEditorApp.CommandLine;
using Xunit;

namespace OfficeSuite.Tests.PDFEditor
{
    // The editor's start arguments, parsed as its App parses them (PDFEditorCommandLineArgumentsParser for the
    // editor's start protocol).
    public class EditorCommandLineTests
    {
        private class TemplateFolder : MiraLor.IUserTemplateDocumentManager
        {
            public bool IsUserTemplateDocument(string fileName) => fileName.StartsWith("Templates\\");
        }

        private static PDFEditorCommandLineArgumentsParser Parser() =>
            new PDFEditorCommandLineArgumentsParser(new TemplateFolder(), "com.quarefen.pdfextrauwp");

        [Fact]
        public void A_file_argument_opens_the_file_and_a_user_template_opens_as_a_template()
        {
            var args = Parser().Parse(new[] { "Report 2026.pdf", "/extra-action=Sign" });

            Assert.Equal("Report 2026.pdf", args["open-file"]);
            Assert.Equal("Sign", args["extra-action"]);

            var template = Parser().Parse(new[] { "Templates\\Invoice.pdf" });
            Assert.False(template.ContainsKey("open-file"));
            Assert.Equal("Templates\\Invoice.pdf", template["open-user-template-file"]);
        }

        [Fact]
        public void A_drive_file_link_becomes_the_cloud_file_arguments_and_a_shared_link_its_own()
        {
            var args = Parser().Parse(new[]
            {
                "pdfextraprotocol:open-drive-file?account=me%40example.org&file-key=K1&file-account=owner%40example.org" +
                "&file-path=Docs%2FQ1&file-name=Budget%20Q1.pdf&xchange=X9"
            });

            Assert.True(args.ContainsKey("open-cloud-file"));
            Assert.Equal("K1", args["cloud-file-key"]);
            Assert.Equal("me@example.org", args["account-id"]);
            Assert.Equal("owner@example.org", args["cloud-file-account"]);
            Assert.Equal("Docs/Q1", args["cloud-file-path"]);
            Assert.Equal("Budget Q1.pdf", args["cloud-file-name"]);
            Assert.Equal("X9", args["xchange"]);

            var shared = Parser().Parse(new[] { "PDFEXTRAPROTOCOL:open-shared-link?file-account=o%40x.org&file-key=S2&file-name=A.pdf" });
            Assert.True(shared.ContainsKey("open-shared-link"));
            Assert.Equal("S2", shared["shared-link-file-key"]);
            Assert.Equal("o@x.org", shared["shared-link-file-account"]);
        }

        [Fact]
        public void A_missing_file_after_a_bare_switch_is_taken_as_its_value_and_opens_nothing()
        {
            string fileName = "i23-" + Guid.NewGuid().ToString("N") + ".pdf";

            var missing = Parser().Parse(new[] { "/show-print", fileName });
            Assert.Equal(fileName, missing["show-print"]);
            Assert.False(missing.ContainsKey("open-file"));

            File.WriteAllText(fileName, "%PDF-1.4");
            try
            {
                var existing = Parser().Parse(new[] { "/show-print", fileName });
                Assert.Equal(string.Empty, existing["show-print"]);
                Assert.Equal(fileName, existing["open-file"]);
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
