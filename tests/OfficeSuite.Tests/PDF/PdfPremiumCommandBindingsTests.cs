using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CommonServiceLocator;
using MiraLor.LockedFeatures;
using PDFCommon.LockedFeatures;
using Xunit;

namespace OfficeSuite.Tests.PDF
{
    /// <summary>
    /// The premium commands that the PDF windows' XAML binds through 104's PremiumFeatureCommandBinding (with no
    /// feature of their own: the binding finds it by the command's name in 119's PdfPremiumFeatures.Commands, which
    /// the window base hands it). A free user, under the program's own registrations, gets the locked-feature dialog
    /// for each: the program's list registers the feature (else no dialog shows and the command runs) and its locker
    /// locks it.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class PdfPremiumCommandBindingsTests
    {
        public static TheoryData<string> Windows => new TheoryData<string> { "PDFViewerWindow", "PDFEditorWindow" };

        [Theory]
        [MemberData(nameof(Windows))]
        public void EachPremiumCommandOfTheWindowShowsTheLockedFeatureDialogToAFreeUser(string window)
        {
            using (new TempDataHome("premium-"))
            {
                ILockedFeatures lockedFeatures;
                if (window == "PDFViewerWindow")
                {
                    DocumentFramework.DocumentProgramsStartTests.Setup("PDF");
                    lockedFeatures = new PdfLockedFeatures(new PDFViewerApp.LockedFeatures.PdfViewerRelatedFeatures());
                }
                else
                {
                    DocumentFramework.DocumentProgramsStartTests.Setup("PDFEditor");
                    lockedFeatures = new PDFEditorApp.LockedFeatures.PdfExtraLockedFeatures(new PDFEditorApp.LockedFeatures.PdfEditorRelatedFeatures());
                }
                var locker = ServiceLocator.Current.GetInstance<IFeatureLocker>();
                Assert.True(ServiceLocator.Current.GetInstance<MiraLor.AppMode.ApplicationMode>().IsFree);

                XNamespace controls = "clr-namespace:MiraLor.Commands";
                string[] commands = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PDF", window + ".xaml"))
                    .Descendants(controls + "PremiumFeatureCommandBinding")
                    .Select(binding => ((string)binding.Attribute("Command")).Split('.').Last().TrimEnd('}'))
                    .ToArray();
                Assert.NotEmpty(commands);

                foreach (string command in commands)
                {
                    Assert.True(PdfPremiumFeatures.Commands.TryGetValue(command, out string featureId), command);
                    Assert.True(lockedFeatures.TryGetFeature(featureId, out _), featureId);
                    Assert.True(locker.ShouldLock(featureId), featureId);
                }
            }
        }
    }
}
