using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.Registrations;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Wpf;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Mail
{
    /// <summary>
    /// The mail views' (073), mail viewer's (100), mail browser's (019) and the Organizer's presentation (005)
    /// registrations as 099's DependencyConfig joins them (its whole start loads WPF, which Mono lacks): what the main
    /// window's mail viewer, its HtmlView base and the compose window's editor resolve when they are made. The test adds
    /// what the other registrations give (the settings, the logger). The emoji window service's type names WPF's Window,
    /// which does not load under Mono: its registration beside these is checked by reading.
    /// </summary>
    [Collection("ServiceLocator")]
    public class MailWindowsRegistrationTests
    {
        [Fact]
        public void The_Organizer_container_gives_the_mail_viewer_and_the_editors_what_they_resolve()
        {
            using var fixture = new StorageFixture();
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<ILogger>(fixture.Logger);
            scope.Services.AddSingleton<IGlobalSettings>(fixture.Settings);
            scope.Services.AddMailPresentationServices();
            scope.Services.AddMailViewerServices().AddCefServices();
            scope.Services.AddOrganizerPresentationServices();
            using var container = scope.BuildContainer();
            var provider = container.ServiceProvider;

            Assert.NotNull(provider.GetService<OfficeSuite.Mail.MailViewer.IMailViewerRequestContextManager>());
            Assert.NotNull(provider.GetService<CefSharp.IRenderProcessMessageHandler>());
            Assert.NotNull(provider.GetService<OfficeSuite.Mail.MailEditor.IMailEditorRequestContextManager>());
        }
    }
}
