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
    /// The premium commands that the PDF windows' XAML binds through 104's PremiumFeatureCommandBinding (its feature
    /// where the binding names one, else the one it finds by the command's name in 119's PdfPremiumFeatures.Commands,
    /// which the window base hands it) and, in the editor, the conversions bound through 092's
    /// ConvertFeatureCommandBinding (its feature). A free user, under the program's own registrations, gets the
    /// locked-feature dialog for each: the program's list registers the feature (else no dialog shows and the command
    /// runs) and its locker locks it.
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
                XNamespace editorCommands = "clr-namespace:PDFEditorApp.Commands";
                var bindings = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PDF", window + ".xaml"))
                    .Descendants()
                    .Where(binding => binding.Name == controls + "PremiumFeatureCommandBinding" || binding.Name == editorCommands + "ConvertFeatureCommandBinding")
                    .ToDictionary(binding => ((string)binding.Attribute("Command")).Split('.').Last().TrimEnd('}'), binding => (string)binding.Attribute("FeatureId"));
                Assert.NotEmpty(bindings);
                if (window == "PDFEditorWindow")
                    Assert.Equal("Export To Word", bindings["ExportToWord"]);

                foreach (var binding in bindings)
                {
                    string command = binding.Key;
                    string featureId = binding.Value;
                    Assert.True(featureId != null || PdfPremiumFeatures.Commands.TryGetValue(command, out featureId), command);
                    Assert.True(lockedFeatures.TryGetFeature(featureId, out _), featureId);
                    Assert.True(locker.ShouldLock(featureId), featureId);
                }
            }
        }
    }
}
