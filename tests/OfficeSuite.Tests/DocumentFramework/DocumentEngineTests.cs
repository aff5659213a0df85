using System;
using DocumentLibrary;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    /// <summary>
    /// The native document engine is not part of the build: a call through a SWIG wrapper stops at its P/Invoke module,
    /// which cannot load the engine's library, and leaves no pending native exception behind.
    /// </summary>
    public class DocumentEngineTests
    {
        [Fact]
        public void AWrapperCallStopsAtItsPInvokeModuleWhenTheEngineIsAbsent()
        {
            Exception thrown = Record.Exception(() => DisplayInfo.defaultScreenInfo());

            Exception inner = thrown;
            while (inner != null && !(inner is DllNotFoundException))
            {
                inner = inner.InnerException;
            }
            Assert.IsType<TypeInitializationException>(thrown);
            Assert.NotNull(inner);
            Assert.Contains("CommonDotNetBE", inner.Message);
            Assert.False(CommonDotNetBEPINVOKE.SWIGPendingException.Pending);
        }
    }
}
