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

        private sealed class Callback : ICallback
        {
            public System.Threading.ManualResetEventSlim Continued { get; } = new System.Threading.ManualResetEventSlim();

            public void Continue() => Continued.Set();

            public void Cancel() { }

            public void Dispose() { }
        }

        /// <summary>
        /// The mail viewer's page for a message that its store fails to load: the browser's request goes on, with an error.
        /// </summary>
        [Fact]
        public void MailViewerPage_WhoseMessageFailsToLoad_ContinuesTheRequestWithAnError()
        {
            var loader = new Calendar.CalendarDatasetEventListenerTests.Events<OfficeSuite.Mail.Core.IMailMessageLoader>(call =>
                System.Threading.Tasks.Task.FromException<OfficeSuite.Mail.Storage.Entities.MailMessageSummary>(new IOException("The store is locked."))).Object;
            var mailAccount = new Calendar.CalendarDatasetEventListenerTests.Events<OfficeSuite.Mail.Core.IMailAccount>(call => loader).Object;
            var application = new Calendar.CalendarDatasetEventListenerTests.Events<OfficeSuite.Mail.Core.IMailApplication>(call => mailAccount).Object;
            var settings = new Calendar.CalendarDatasetEventListenerTests.Events<OfficeSuite.Organizer.Configuration.IGlobalSettings>(call => "http://localhost").Object;
            var context = new OfficeSuite.Mail.MailViewer.MailViewerContext { Message = new OfficeSuite.Organizer.Common.Data.AccountItem(new OfficeSuite.Organizer.Common.Data.Account(1, "work"), 7) };
            var handler = new OfficeSuite.Mail.MailViewer.MailViewerMessageResourceHandler(application, new Helpers.TestLogger(), null, settings, context, null, null);
            var callback = new Callback();

            Assert.Equal(CefReturnValue.ContinueAsync, handler.ProcessRequestAsync(null, callback));

            Assert.True(callback.Continued.Wait(System.TimeSpan.FromSeconds(10)));
            Assert.Equal(500, handler.StatusCode);
        }
    }
}
