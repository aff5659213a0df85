/*
 * Lets a document-info property be edited in place and written back to the PDF through the owning
 * PdfDocumentViewModel. Edit enters edit mode only for premium or trial users and snapshots the
 * current value. Return or focus loss commits through StoreNewValue, which restores the snapshot
 * when the new text is blank or the store throws.
 */
namespace PDFApp.ViewModels
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Editable Info Property view-model object.
    /// </summary>
    public class PdfEditableInfoPropertyViewModel : MiraLor.FileMenuEditableInfoPropertyViewModel
    {
        /// <summary>
        /// Owner of the document; the constructor rejects null, so later calls use it without
        /// checks.
        /// </summary>
        private PdfDocumentViewModel pdfDocumetViewModel;
        /// <summary>
        /// Value captured when editing began, used both to detect a deliberate clear and to roll
        /// back.
        /// </summary>
        private string previousPropertyValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfEditableInfoPropertyViewModel"/> class.        
        /// </summary>
        public PdfEditableInfoPropertyViewModel(string name, string value, string property, PdfDocumentViewModel pdfViewModel) : base (name, value, property)
        {            
            if(pdfViewModel == null)
            {
                throw new ArgumentNullException("PDFDocumentViewModel can not be null!");
            }

            this.pdfDocumetViewModel = pdfViewModel;
        }

        protected override void Edit(object obj)
        {
            if(!MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial)
            {
                this.pdfDocumetViewModel.ShowPremiumFeatureDialog();
            }
            else
            {

                this.previousPropertyValue = this.PropertyValue;
                this.IsEditMode = true;
            }
        }

        protected override void LostFocus(object obj)
        {
            if (this.IsEditMode)
            {
                // Stored only while still in edit mode, so focus leaving after Return has already
                // ended editing does not write the value a second time.
                this.StoreNewValue(this.PropertyValue);
                this.IsEditMode = false;
            }
        }

        protected override void KeyDown(object obj)
        {
            KeyEventArgs keyEventArgs = ((obj as MiraLor.EventToCommandArgs)?.EventArgs) as KeyEventArgs;
            if (keyEventArgs != null && keyEventArgs.Key == Key.Return)
            {
                this.StoreNewValue(this.PropertyValue);
            }

            // Escape leaves edit mode without calling StoreNewValue, so nothing is written to the
            // document.
            if (keyEventArgs != null && (keyEventArgs.Key == Key.Return || keyEventArgs.Key == Key.Escape))
            {
                this.IsEditMode = false;
            }
        }

        private void StoreNewValue(string newValue)
        {
            // Empty text after a non-empty value counts as a deliberate clear, e.g. "Report" to ""
            // is stored; whitespace-only text such as "  " is neither a clear nor a change and
            // reverts to the snapshot.
            bool clearedMetadataValue = newValue == "" && this.previousPropertyValue != "";
            bool valueChanged = !String.IsNullOrWhiteSpace(newValue);

            if (clearedMetadataValue || valueChanged)
            {
                try
                {
                    this.pdfDocumetViewModel.StoreDocumentProperty(this.Property, newValue);
                }
                catch (Exception ex)
                {
                    App.HandleError(ex, true);
                    // On failure the error is reported and the displayed text returns to the value
                    // from before editing.
                    this.PropertyValue = this.previousPropertyValue;
                }
            }
            else
            {
                this.PropertyValue = this.previousPropertyValue;
            }
        }
    }
}
