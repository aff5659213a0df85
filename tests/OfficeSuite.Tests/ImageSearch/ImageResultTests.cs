using System.IO;
using OnlineImageSearch;
using Xunit;

namespace OfficeSuite.Tests.ImageSearch
{
    public class ImageResultTests
    {
        [Fact]
        public void DisposingTheGallerysResultsDeletesTheirTemporaryFiles()
        {
            var first = Path.GetTempFileName();
            var second = Path.GetTempFileName();
            var results = new DisposableList<ImageResult>
            {
                new ImageResult { Path = first, MIME = "image/png" },
                new ImageResult { Path = second, MIME = "image/jpeg" },
            };

            results.Dispose();

            Assert.False(File.Exists(first));
            Assert.False(File.Exists(second));
        }

        [Fact]
        public void AResultWithNoFileOrAMissingFileDisposesWithoutThrowing()
        {
            using (var results = new DisposableList<ImageResult>
            {
                new ImageResult(),
                new ImageResult { Path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) },
            })
            {
            }
        }
    }
}
