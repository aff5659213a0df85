using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using CommonServiceLocator;
using MiraLor.PostLoadActions;
using OfficeSuite.Tests.DocumentFramework;
using Unity;
using Xunit;

namespace OfficeSuite.Tests.PDFEditor
{
    // After its document loads, the editor (outside the store) runs its own post-load director, which its registered
    // factory builds, and that director shows the editor's welcome dialog on a first start through the dialog
    // service's ShowWelcomeDialog, which the editor's service overrides. The factory, the director and the service
    // take the editor's dialog service, whose type does not load under Mono (its base's virtual members take WPF
    // types): the registration, and the override in the library's metadata, are what is checked.
    [Collection(nameof(ServiceLocator))]
    public class EditorPostLoadActionsTests
    {
        [Fact]
        public void TheEditorRunsItsOwnDirectorWhoseWelcomeIsTheEditors()
        {
            using (new TempDataHome("editor-postload-"))
            {
                var container = DocumentProgramsStartTests.Setup("PDFEditor").GetInstance<IUnityContainer>();
                var factory = container.Registrations.Last(registration => registration.RegisteredType == typeof(IPostLoadActionsDirectorFactory)).MappedToType;
                Assert.Equal("PDFEditorApp.PostLoadActions.WpfPdfEditorPostloadActionsDirectorFactory", factory.FullName);

                using (var stream = File.OpenRead(typeof(IPostLoadActionsDirectorFactory).Assembly.Location))
                using (var pe = new PEReader(stream))
                {
                    var metadata = pe.GetMetadataReader();
                    var welcome = metadata.TypeDefinitions.Select(metadata.GetTypeDefinition)
                        .Single(type => metadata.GetString(type.Name) == "PdfEditorDialogService" && metadata.GetString(type.Namespace) == "PDFEditorApp.Dialogs")
                        .GetMethods().Select(metadata.GetMethodDefinition)
                        .Single(method => metadata.GetString(method.Name) == "ShowWelcomeDialog");
                    // An override: virtual, in the slot of the base's (not a new one), as the director's call reaches it.
                    Assert.True((welcome.Attributes & MethodAttributes.Virtual) != 0);
                    Assert.True((welcome.Attributes & MethodAttributes.NewSlot) == 0);
                }
            }
        }
    }
}
