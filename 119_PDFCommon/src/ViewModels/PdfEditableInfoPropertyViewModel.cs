/*
 * Lets the user edit one PDF document-info property in place. Receiving focus enters edit mode,
 * unless the "Change Document Properties" feature is locked, and remembers the current value.
 * Losing focus or pressing Tab writes the value through
 * PdfDocumentViewModel.StoreDocumentProperty, while Return only leaves edit mode. A rejected value
 * or a failed write restores the remembered value, and a failed write is also reported through
 * PDFApplication.HandleError.
 */
using MiraLor;
using System;
using System.Windows;
using System.Windows.Input;

namespace PDFCommon.ViewModels
{
    public class PdfEditableInfoPropertyViewModel 
        :FileMenuEditableInfoPropertyViewModel
    {
        private PdfDocumentViewModel pdfDocumetViewModel;
        /// <summary>
        /// Snapshot taken in Edit. StoreNewValue falls back to it when the new value is rejected or
        /// the write fails.
        /// </summary>
        private string previousPropertyValue;

        public PdfEditableInfoPropertyViewModel(string name, string value, string property, 
            PdfDocumentViewModel pdfViewModel)
            :base(name,value,property)
        {
            if (pdfViewModel == null)
            {
                throw new ArgumentNullException("PDFDocumentViewModel can not be null!");
            }

            pdfDocumetViewModel = pdfViewModel;
            GotFocusCommand = new DelegateCommand(Edit);
        }

        public ICommand GotFocusCommand { get; }

        protected override void Edit(object obj)
        {
            // While the feature is locked, edit mode is never entered and no snapshot is taken.
            if (!EldaNix.Current.FeatureIsLocked("Change Document Properties"))
            { 
                previousPropertyValue = this.PropertyValue;
                IsEditMode = true;
            }
        }

        protected override void LostFocus(object obj)
        {
            // Edit mode is checked first, so focus loss after Return (which already cleared edit
            // mode) stores nothing.
            if (IsEditMode)
            {
                StoreNewValue(PropertyValue);
                IsEditMode = false;
            }
        }

        protected override void KeyDown(object obj)
        {
            var keyEventArgs = (obj as EventToCommandArgs)?.EventArgs as KeyEventArgs;

            if (EldaNix.Current.FeatureIsLocked("Change Document Properties"))
            {
                // Marking the key as handled stops every keystroke while the feature is locked.
                keyEventArgs.Handled = true;
                return;
            }

            // Tab stores the value and also falls into the next check. Return only clears edit
            // mode, which drops the typed value from being stored.
            if (keyEventArgs?.Key == Key.Tab)
            {
                StoreNewValue(PropertyValue);
            }

            if (keyEventArgs?.Key == Key.Tab | keyEventArgs?.Key == Key.Return)
            {
                IsEditMode = false;
            }
        }

        private void StoreNewValue(string newValue)
        {
            // A value is accepted if it clears a previously non-empty value or if it contains
            // non-blank text. Whitespace-only text such as "  " is reverted, and so is a value
            // equal to the snapshot.
            bool isNewValueEmpty = newValue == "" && previousPropertyValue != "";
            bool isNewValueNotNullOrWhitespace = !string.IsNullOrWhiteSpace(newValue);

            //If the new value is different from the previous value
            if ((isNewValueEmpty || isNewValueNotNullOrWhitespace) &&
                !newValue.Equals(previousPropertyValue))
            {
                try
                {
                    pdfDocumetViewModel.StoreDocumentProperty(Property, newValue);
                }
                catch (Exception e)
                {
                    // The error is handled here instead of being rethrown, and the displayed value
                    // rolls back to the snapshot.
                    PDFApplication.HandleError(e, true);
                    this.PropertyValue = previousPropertyValue;
                }
            }
            else
            {
                this.PropertyValue = previousPropertyValue;
            }
        }
    }
}
