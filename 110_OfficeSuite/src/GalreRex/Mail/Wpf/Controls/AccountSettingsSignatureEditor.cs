/*
 * Makes the signature editor's base load work run once and holds back its base unload work until
 * the hosting window closes. Its own OnUnloaded override does nothing; base unload runs from the
 * window's Closed handler.
 */
using System;
using System.Windows;

namespace GalreRex.Mail.Wpf.Controls
{
    public class AccountSettingsSignatureEditor : OfficeSuite.Mail.SignatureEditor.SignatureEditor
    {
        private bool isLoaded = false;
        public AccountSettingsSignatureEditor() : base()
        {
            Loaded += AccountSettingsSignatureEditor_Loaded;
        }

        private void AccountSettingsSignatureEditor_Loaded(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Closed += Window_Closed;
            // Detaching after the first Loaded stops later loads from adding more Closed handlers.
            Loaded -= AccountSettingsSignatureEditor_Loaded;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            base.OnUnloaded();
        }

        protected override void OnUnloaded()
        {
        }

        protected override void OnLoaded()
        {
            // Repeated loads return here, so base load work runs once.
            if (isLoaded)
                return;

            base.OnLoaded();
            isLoaded = true;
        }
    }
}
