using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using global::QuareFen.MeasurementUnits;
using global::QuareFen.Net;
using global::QuareFen.Text;
using global::QuareFen.Utils;
using Xunit;

namespace OfficeSuite.Tests.QuareFen.Utils
{
    public class UtilityTests
    {
        [Theory]
        [InlineData("https://a.example/p", "x=1", "https://a.example/p?x=1")]
        [InlineData("https://a.example/p?b=2&", "x=1", "https://a.example/p?b=2&x=1")]
        [InlineData("https://a.example/p?", "x=1", "https://a.example/p?x=1")]
        [InlineData("https://a.example/p?", "", "https://a.example/p?")]
        public void QueryStringIsAppendedWithTheRightDelimiter(string url, string query, string expected)
        {
            Assert.Equal(expected, UrlHelper.AppendQueryString(url, query));
        }

        [Fact]
        public void EmptyUrlIsRejected()
        {
            Assert.Throws<ArgumentException>(() => UrlHelper.AppendQueryString("", "x=1"));
        }

        [Theory]
        [InlineData("two words", 2)]
        [InlineData("  spaced   out  ", 2)]
        [InlineData("日本語 text", 4)]
        [InlineData("", 0)]
        public void WordsAreCountedWithEachCjkCharacterAsOne(string text, int words)
        {
            Assert.Equal(words, text.WordCount());
        }

        [Fact]
        public void BrokenTranslationFormatGivesNullAndMissingArgumentsThrow()
        {
            Assert.Equal("1 of 2", TranslatedFormat.Compose("{0} of {1}", 1, 2));
            Assert.Null(TranslatedFormat.Compose("{0} of {1}", 1));
            Assert.Throws<ArgumentNullException>(() => TranslatedFormat.Compose("x", null));
        }

        [Fact]
        public void MeasureWithAnotherUnitIsConvertedAndRounded()
        {
            var names = new Dictionary<MeasureUnit, string>();

            Assert.Equal(25.4, MeasureText.Parse("1 in", CultureInfo.InvariantCulture, names, MeasureUnit.Millimeter, 1));
            Assert.Equal(12.5, MeasureText.Parse("12.5", CultureInfo.InvariantCulture, names, MeasureUnit.Millimeter, 1));
            Assert.Null(MeasureText.Parse("Infinity", CultureInfo.InvariantCulture, names, MeasureUnit.Millimeter, 1));
            Assert.Equal(MeasureUnit.Inch, MeasureUnits.Resolve(99));
        }

        [Fact]
        public void UploadChunksAndOffsetsFollowTheResumableRules()
        {
            Assert.Equal(ResumableUploadProtocol.ChunkAlignment, ResumableUploadProtocol.AlignChunkSize(1));
            Assert.Equal(2 * ResumableUploadProtocol.ChunkAlignment, ResumableUploadProtocol.AlignChunkSize(2 * ResumableUploadProtocol.ChunkAlignment + 5));
            Assert.Equal(524288, ResumableUploadProtocol.ParseCommittedOffset("bytes=0-524287"));
            Assert.Equal(0, ResumableUploadProtocol.ParseCommittedOffset("bytes=0-"));
            Assert.True(ResumableUploadProtocol.IsRetryable((HttpStatusCode)429));
            Assert.False(ResumableUploadProtocol.IsRetryable(HttpStatusCode.NotFound));
        }

        [Fact]
        public void RetryDelayHonoursTheServerUpToTheCeilingAndOtherwiseBacksOff()
        {
            Assert.Equal(TimeSpan.FromSeconds(5), ResumableUploadProtocol.GetRetryDelay(0, TimeSpan.FromSeconds(5)));
            Assert.Equal(ResumableUploadProtocol.MaxRetryDelay, ResumableUploadProtocol.GetRetryDelay(0, TimeSpan.FromMinutes(5)));

            TimeSpan computed = ResumableUploadProtocol.GetRetryDelay(3, null);
            Assert.InRange(computed, TimeSpan.Zero, ResumableUploadProtocol.MaxRetryDelay);
        }
    }
}
