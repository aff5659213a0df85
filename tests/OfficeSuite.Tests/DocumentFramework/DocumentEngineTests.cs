using System;
using System.IO;
using DocumentLibrary;
using quarefen.wordbe;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    /// <summary>
    /// The native document engine is not rebuilt: a call through a SWIG wrapper goes through its P/Invoke module to the
    /// engine's stand-in (stubs/DocumentEngine, its Linux build beside the tests), which answers empty values, and
    /// leaves no pending native exception behind; an action's bool answers that the engine did it (the word processor's
    /// open and save, which WordDocumentViewModel checks), a question's does not.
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

        [Fact]
        public void TheWordProcessorsOpenAndSaveAreDoneAndItsQuestionsAnsweredNo()
        {
            using (var document = new WBEWordDocument(Path.GetTempPath()))
            {
                string file = Path.Combine(Path.GetTempPath(), "engine.docx");
                Assert.True(document.openDocument(file));
                Assert.True(document.saveDocument(file, ".docx"));
                Assert.False(document.isPasswordProtected());
            }
        }
    }
}
