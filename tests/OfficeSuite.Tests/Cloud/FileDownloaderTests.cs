using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.Cloud;
using Xunit;

namespace OfficeSuite.Tests.Cloud
{
    public class FileDownloaderTests
    {
        [Fact]
        public async Task AFileIsDownloadedToDiskAndIntoMemoryWithItsWholeContent()
        {
            string source = Path.GetTempFileName();
            string target = Path.GetTempFileName();
            try
            {
                byte[] content = new byte[64 * 1024];
                new Random(7).NextBytes(content);
                File.WriteAllBytes(source, content);
                string url = new Uri(source).AbsoluteUri;
                IFileDownloader downloader = new FileDownloader();

                await downloader.DownloadFileAsync(url, target, CancellationToken.None);
                byte[] inMemory = await downloader.DownloadFileAsync(url, CancellationToken.None);

                Assert.Equal(content, File.ReadAllBytes(target));
                Assert.Equal(content, inMemory);
            }
            finally
            {
                File.Delete(source);
                File.Delete(target);
            }
        }
    }
}
