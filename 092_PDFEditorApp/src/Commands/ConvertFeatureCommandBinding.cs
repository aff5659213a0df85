/*
 * Command binding for export-style conversions. Whether it can run comes from the main window's
 * export check. On execution it shows the locked-feature dialog for FeatureId when needed, then
 * asks the window to export using the binding's target extension, module, page limit and format.
 */
using System.Windows.Input;
using QuareFen.Modules;
using MiraLor;
using MiraLor.LockedFeatures;
using MiraLor.Utils.Analytics;

namespace PDFEditorApp.Commands
{
    internal class ConvertFeatureCommandBinding : CommandBinding
    {
        public ConvertFeatureCommandBinding()
        {
            // The main window is read and cast at construction, so the binding must be created
            // after a PDFEditorWindow has become the main window.
            var pdfEditorWindow = (PDFEditorWindow)EldaNix.Current.MainWindow;

            this.CanExecute += pdfEditorWindow.OnExportCanExecute;
            this.PreviewExecuted += (_, e) =>
            {
                // A TriggeredBySource passed as the command parameter goes to the dialog; any
                // other parameter counts as NotDefined.
                var triggeredBySource = e.Parameter is TriggeredBySource source ? source : TriggeredBySource.NotDefined;
                var result = EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded(this.FeatureId, null, triggeredBySource);

                // Export proceeds when no dialog was shown or the user chose to continue. The
                // properties are read at execution time, so values set after construction, such as
                // from XAML, take effect.
                if (!result.IsDisplayed || result.Continue)
                {
                    pdfEditorWindow.OnExportExecuted(this.FeatureId, this.TargetFileExtension, this.ModuleToOpenIn, this.MaxPages, this.TargetFormat);
                }
            };
        }

        public string FeatureId { get; set; }

        public string TargetFileExtension { get; set; }

        public string TargetFormat { get; set; }

        public int? MaxPages { get; set; }

        public Modules? ModuleToOpenIn { get; set; }
    }
}
