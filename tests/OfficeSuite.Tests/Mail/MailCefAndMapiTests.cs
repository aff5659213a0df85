using System.IO;
using System.Linq;
using AngleSharp;
using AngleSharp.Html.Parser;
using CefSharp;
using GalreRex.Mail.Mapi;
using MimeKit;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Cef.Specifications;
using Xunit;

namespace OfficeSuite.Tests.Mail
{
    public class MailCefAndMapiTests
    {
        private sealed class Request : IRequest
        {
            public Request(string url, ResourceType type) { Url = url; ResourceType = type; }
            public string Url { get; }
            public ResourceType ResourceType { get; }
            public IPostData PostData => null;
        }

        [Fact]
        public void ForbiddenRemoteContent_BlocksRemoteScriptsButNotLocalCidOrImages()
        {
            var spec = new ForbiddenRemoteContentSpecification(new[] { "localhost" });

            Assert.True(spec.IsSatisfiedBy(new Request("https://tracker.example/x.js", ResourceType.Script)));
            Assert.False(spec.IsSatisfiedBy(new Request("https://tracker.example/x.png", ResourceType.Image)));
            Assert.False(spec.IsSatisfiedBy(new Request("http://localhost/app.js", ResourceType.Script)));
            Assert.False(spec.IsSatisfiedBy(new Request("cid:part1@mail", ResourceType.Stylesheet)));
        }

        [Fact]
        public void RemoteImage_IsRemoteImagesOnly()
        {
            var spec = new RemoteImageSpecification(new[] { "localhost" });

            Assert.True(spec.IsSatisfiedBy(new Request("https://images.example/a.png", ResourceType.Image)));
            Assert.False(spec.IsSatisfiedBy(new Request("http://localhost/a.png", ResourceType.Image)));
            Assert.False(spec.IsSatisfiedBy(new Request("https://images.example/a.css", ResourceType.Stylesheet)));
        }

        [Fact]
        public void XhtmlFormatter_ClosesTitleExplicitly()
        {
            var document = new HtmlParser().ParseDocument("<html><head><title></title></head><body><br></body></html>");

            var xhtml = document.DocumentElement.ToHtml(new MailXhtmlMarkupFormatter());

            Assert.Contains("></title>", xhtml);
            Assert.DoesNotContain("<title />", xhtml);
            Assert.Contains("<br />", xhtml);
        }

        [Fact]
        public void MapiMessage_BecomesMimeMessageWithRecipientsAndAttachment()
        {
            var path = Path.Combine(Path.GetTempPath(), "mapi-test-attachment.txt");
            File.WriteAllText(path, "hello");
            var info = new MapiMessageInfo
            {
                Subject = "Report",
                Note = "See attached",
                Recipients = new[] { new MapiRecipientInfo { Name = "Ann", Address = "ann@example.org" } },
                Files = new[] { new MapiFileInfo { FilePath = path } },
            };

            var message = MapiMimeEntityFactory.CreateMimeMessage(info);

            Assert.Equal("Report", message.Subject);
            Assert.Equal("ann@example.org", message.To.Mailboxes.Single().Address);
            Assert.Equal("See attached", message.TextBody);
            var attachment = (MimePart)message.Attachments.Single();
            Assert.Equal("mapi-test-attachment.txt", attachment.FileName);
            Assert.Equal("text/plain", attachment.ContentType.MimeType);
        }

        [Fact]
        public void InvitationWithAForwardedMessage_CarriesTheMessageAsItsAttachment()
        {
            var emailData = new OfficeSuite.Organizer.Core.EmailData { Subject = "Stand-up", Body = "<body>Agenda attached</body>" };
            emailData.AddPart(new OfficeSuite.Organizer.Core.EmailAttachment("message", "rfc822", "agenda.eml")
            {
                Content = new MemoryStream(System.Text.Encoding.ASCII.GetBytes("Subject: Agenda\r\n\r\nItems\r\n")),
            });

            var data = new OfficeSuite.Mail.Core.Mime.MimeEntityData.CalendarAppointmentMailMessageData(emailData, null, new OfficeSuite.Mail.Core.MailGroupExpander(null));

            Assert.Equal("Agenda", ((MessagePart)data.Attachments.Single()).Message.Subject);
        }
    }
}
