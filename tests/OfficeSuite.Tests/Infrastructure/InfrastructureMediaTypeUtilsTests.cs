using OfficeSuite.Infrastructure;
using Xunit;

namespace OfficeSuite.Tests.Infrastructure
{
    public class InfrastructureMediaTypeUtilsTests
    {
        [Fact]
        public void AttachmentExtensionGivesItsMediaType()
        {
            var mediaType = MediaTypeUtils.GetMediaType(".png");

            Assert.Equal("image", mediaType.Key);
            Assert.Equal("png", mediaType.Value);
        }

        [Fact]
        public void ExtensionLookupRescuesImageJpgAndRefusesUnknownTypes()
        {
            Assert.True(MediaTypeUtils.TryGetExtensionFromMimeType("image/jpg", out var jpg));
            Assert.Equal(".jpg", jpg);
            Assert.False(MediaTypeUtils.TryGetExtensionFromMimeType("application/x-no-such-type", out var unknown));
            Assert.Null(unknown);
        }
    }
}
