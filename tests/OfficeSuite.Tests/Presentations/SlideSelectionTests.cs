using System;
using DocumentLibrary;
using Xunit;

namespace OfficeSuite.Tests.Presentations
{
    /// <summary>
    /// The presentations' slide selection as 121's DocumentLibrary wraps it (the engine is not here, so the test stops at
    /// the wrapper): a selection that only borrows its native object leaves it to its owner when disposed.
    /// </summary>
    public class SlideSelectionTests
    {
        [Fact]
        public void ABorrowedSelectionIsLetGoWithoutDeletingItsNativeObject()
        {
            var selection = new SlideSelection(new IntPtr(42), false);

            selection.Dispose();
            selection.Dispose();

            Assert.Equal(IntPtr.Zero, SlideSelection.getCPtr(selection).Handle);
            Assert.Equal(IntPtr.Zero, SlideSelection.getCPtr(null).Handle);
        }
    }
}
