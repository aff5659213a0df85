using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace OfficeSuite.Tests.Framework
{
    public class EnumerableExtensionsTests
    {
        [Fact]
        public void CountsCollectionsAndLazySequencesAlike()
        {
            Assert.True(new List<int> { 1 }.HasSingle());
            Assert.False(new List<int> { 1, 2 }.HasSingle());
            Assert.True(Enumerable.Range(0, 1).Select(i => i).HasSingle());
            Assert.False(Enumerable.Empty<int>().Select(i => i).HasSingle());
            Assert.True(Enumerable.Range(0, 3).Select(i => i).HasMoreThanOne());
            Assert.False(Enumerable.Range(0, 1).Select(i => i).HasMoreThanOne());
            Assert.False(new int[0].HasMoreThanOne());
        }
    }
}
