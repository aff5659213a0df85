using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using CommonServiceLocator;
using MiraLor.DialogServices;
using OfficeSuite.Tests.DocumentFramework;
using Unity;
using Xunit;

namespace OfficeSuite.Tests.PDFEditor
{
    // The common post-load director's expired-subscription step calls IDialogsService.ShowWpfSubscriptionExpiredDialog;
    // in the editor that is the editor's dialog service, whose call opens the editor's expired-subscription wizard.
    // The service's type does not load under Mono (its base's virtual members take WPF types) and the wizard is a WPF
    // window: the registration and the call's dispatch, in the library's metadata, are what is checked.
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
                Assert.Equal("PDFEditorApp.Dialogs.PdfEditorDialogService", service.FullName);

                using (var stream = File.OpenRead(typeof(IDialogsService).Assembly.Location))
                using (var pe = new PEReader(stream))
                {
                    var metadata = pe.GetMetadataReader();
                    var editorService = metadata.TypeDefinitions.Single(handle =>
                        metadata.GetString(metadata.GetTypeDefinition(handle).Name) == "PdfEditorDialogService"
                        && metadata.GetString(metadata.GetTypeDefinition(handle).Namespace) == "PDFEditorApp.Dialogs");
                    // The interface member the director calls, and the editor's method that implements it.
                    var implementations = metadata.GetTypeDefinition(editorService).GetMethodImplementations()
                        .Select(metadata.GetMethodImplementation)
                        .Where(implementation => implementation.MethodDeclaration.Kind == HandleKind.MethodDefinition)
                        .Select(implementation => (Declaration: metadata.GetMethodDefinition((MethodDefinitionHandle)implementation.MethodDeclaration),
                                                   Body: metadata.GetMethodDefinition((MethodDefinitionHandle)implementation.MethodBody)));

                    Assert.Contains(implementations, implementation =>
                        metadata.GetString(implementation.Declaration.Name) == nameof(IDialogsService.ShowWpfSubscriptionExpiredDialog)
                        && metadata.GetString(metadata.GetTypeDefinition(implementation.Declaration.GetDeclaringType()).Name) == nameof(IDialogsService)
                        && implementation.Body.GetDeclaringType() == editorService);
                }
            }
        }
    }
}
