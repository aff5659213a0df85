using System;
using DocumentLibrary;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    /// <summary>
    /// The native document engine is not rebuilt: a call through a SWIG wrapper goes through its P/Invoke module to the
    /// engine's stand-in (stubs/DocumentEngine, its Linux build beside the tests), which answers empty values, and
    /// leaves no pending native exception behind.
    /// </summary>
    public class DocumentEngineTests
    {
        [Fact]
        public void AWrapperCallGetsTheEnginesEmptyAnswer()
        {
            using (DisplayInfo info = DisplayInfo.defaultScreenInfo())
            {
                Assert.NotEqual(IntPtr.Zero, DisplayInfo.getCPtr(info).Handle);
                Assert.Equal(0, info._displayWidth);
                Assert.False(info._vectorOutput);
            }
            Assert.False(CommonDotNetBEPINVOKE.SWIGPendingException.Pending);
        }
    }
}
