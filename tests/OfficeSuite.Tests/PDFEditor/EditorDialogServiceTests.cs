using System.Linq;
using CommonServiceLocator;
using MiraLor.DialogServices;
using OfficeSuite.Tests.DocumentFramework;
using PDFEditorApp.Dialogs;
using Unity;
using Xunit;

namespace OfficeSuite.Tests.PDFEditor
{
    // The common post-load director's expired-subscription step calls IDialogsService.ShowWpfSubscriptionExpiredDialog;
    // in the editor that is the editor's dialog service, whose call opens the editor's expired-subscription wizard.
    // The wizard is a WPF window (no PresentationFramework under Mono): the call's dispatch is what is checked.
    [Collection(nameof(ServiceLocator))]
    public class EditorDialogServiceTests
    {
        [Fact]
        public void TheExpiredSubscriptionStepReachesTheEditorsWizard()
        {
            using (new TempDataHome("editor-dialogs-"))
            {
                var container = DocumentProgramsStartTests.Setup("PDFEditor").GetInstance<IUnityContainer>();
                var service = container.Registrations.Last(registration => registration.RegisteredType == typeof(IDialogsService)).MappedToType;
                var map = service.GetInterfaceMap(typeof(IDialogsService));
                var target = map.TargetMethods[System.Array.IndexOf(map.InterfaceMethods, typeof(IDialogsService).GetMethod(nameof(IDialogsService.ShowWpfSubscriptionExpiredDialog)))];

                Assert.Equal(typeof(PdfEditorDialogService), service);
                Assert.Equal(typeof(PdfEditorDialogService), target.DeclaringType);
            }
        }
    }
}
