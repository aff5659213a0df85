using OfficeSuite.Framework.MimeTypes;
using Xunit;

namespace OfficeSuite.Tests.Framework
{
    public class MediaTypeUtilsTests
    {
        [Fact]
        public void KnownExtensionGivesItsTypeAndSubtype()
        {
            var pair = MediaTypeUtils.GetMediaType(".pdf");

            Assert.Equal("application", pair.Key);
            Assert.Equal("pdf", pair.Value);
        }

        [Fact]
        public void UnknownExtensionFallsBackToApplicationType()
        {
            Assert.Equal("application", MediaTypeUtils.GetMediaType(".nosuchextension").Key);
        }

        [Fact]
        public void ErroneousImageJpgTypeStillFindsItsExtension()
        {
            Assert.True(MediaTypeUtils.TryGetExtensionFromMimeType("image/jpg", out var extension));
            Assert.Equal(".jpg", extension);
        }

        [Fact]
        public void UnknownMimeTypeFindsNoExtension()
        {
            Assert.False(MediaTypeUtils.TryGetExtensionFromMimeType("application/x-no-such-type", out var extension));
            Assert.Null(extension);
        }
    }
}
