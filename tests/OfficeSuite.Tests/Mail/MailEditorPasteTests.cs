using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CefSharp;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Cef.Rtf;
using Xunit;

namespace OfficeSuite.Tests.Mail
{
    public class MailEditorPasteTests
    {
        private sealed class Element : IPostDataElement
        {
            public byte[] Bytes { get; set; }
            public string File => null;
        }

        private sealed class PostData : IPostData
        {
            public IList<IPostDataElement> Elements { get; } = new List<IPostDataElement>();
        }

        private sealed class Request : IRequest
        {
            public string Url => "osm-editor://editor/base64";
            public ResourceType ResourceType => ResourceType.Image;
            public IPostData PostData { get; } = new PostData();
        }

        private sealed class Callback : ICallback
        {
            public ManualResetEventSlim Continued { get; } = new ManualResetEventSlim();
            public void Continue() => Continued.Set();
            public void Cancel() { }
            public void Dispose() { }
        }

        private sealed class Processor : IBase64PayloadProcessor
        {
            public List<string> Calls { get; } = new List<string>();

            public Task<object> ProcessAsync(byte[] input, long offset, string mimeType, string mimeSubType, string url)
            {
                Calls.Add($"{offset} {mimeType}/{mimeSubType} {Encoding.ASCII.GetString(input, (int)offset, input.Length - (int)offset)}");
                return Task.FromResult<object>(new { Cid = "img1@osm" });
            }
        }

        private static string Post(Processor processor, string body)
        {
            var handler = new Base64FormDataResourceHandler(processor);
            var request = new Request();
            request.PostData.Elements.Add(new Element { Bytes = Encoding.ASCII.GetBytes(body) });
            var callback = new Callback();

            Assert.Equal(CefReturnValue.ContinueAsync, handler.ProcessRequestAsync(request, callback));
            Assert.True(callback.Continued.Wait(5000));
            Assert.Equal(200, handler.StatusCode);
            return new StreamReader(handler.Stream).ReadToEnd();
        }

        [Fact]
        public void PastedImage_IsHandedToTheProcessorAndItsCidAnsweredAsJson()
        {
            var processor = new Processor();

            Assert.Equal("{\"cid\":\"img1@osm\"}", Post(processor, "data:image/png;base64,iVBORw0K"));
            Assert.Equal(new[] { "22 image/png iVBORw0K" }, processor.Calls);

            // Not a base64 data URL: nothing is processed and the answer is empty.
            Assert.Equal(string.Empty, Post(processor, "data:text/plain,hello"));
            Assert.Equal(string.Empty, Post(processor, "image/png;base64,iVBORw0K"));
            Assert.Single(processor.Calls);
        }

        [Fact]
        public void PastedRtf_BecomesHtmlContent()
        {
            var html = new RtfToHtmlConvertor().Convert(@"{\rtf1\ansi{\fonttbl\f0 Arial;}\f0 Hello {\b world}\par}trailing");

            Assert.Contains("Hello", html);
            Assert.Matches("<(b|strong)[^>]*>world</(b|strong)>", html);
            Assert.DoesNotContain("trailing", html);
            Assert.DoesNotContain("<html", html);
        }
    }
}
