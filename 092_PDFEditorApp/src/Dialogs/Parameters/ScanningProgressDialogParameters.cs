/*
 * Carries everything a scanning progress dialog needs: the scanner manager, the insertion
 * position, the device id, the WIA item and device property sets, the title and optional
 * text-recognition settings. Nothing is validated, and each value is stored as passed.
 */
using QuareFen.Framework.Wpf.DialogService;
using PDFEditorApp.WIAScanners;
using System.Collections.Generic;
using WIA;

namespace PDFEditorApp.Dialogs.Parameters
{
    public class ScanningProgressDialogParameters : IDialogParameters
    {
        public ScanningProgressDialogParameters(ScannersManager manager, int insertAt, string deviceID,
            WIA.Properties itemProperties, WIA.Properties deviceProperties, string title, bool shouldRecognizeText = false, IEnumerable<string> recognizeTextLanguages = null)
        {
            Manager = manager;
            InsertAt = insertAt;
            DeviceID = deviceID;
            ItemProperties = itemProperties;
            DeviceProperties = deviceProperties;
            Title = title;
            ShouldRecognizeText = shouldRecognizeText;
            RecognizeTextLanguages = recognizeTextLanguages;
        }

        public ScannersManager Manager { get; }
        public int InsertAt { get; }
        public string DeviceID { get; }
        public WIA.Properties ItemProperties { get; }
        public WIA.Properties DeviceProperties { get; }
        public string Title { get; }
        public bool ShouldRecognizeText { get; }
        public IEnumerable<string> RecognizeTextLanguages { get; }
    }
}
