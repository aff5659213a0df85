/*
 * Turns a font-family request into an editor call and republishes the editor's current font family
 * as an event. Execute accepts either a FontFamily or a family-name string. Each editor state
 * update converts the reported font name into a FontFamily and raises FontFamilyChanged with the
 * previous and new values.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class ChangeFontFamilyCommand : CommandBase
    {
        /// <summary>
        /// Holds the value from the previous state update. It is null until the first update, so
        /// the first event reports null as the old value.
        /// </summary>
        public FontFamily lastValue;
        public ChangeFontFamilyCommand(HtmlEditor htmlEditor)
            : base(htmlEditor)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            FontFamily fontFamily = null;

            // Any parameter that is neither a FontFamily nor a string leaves fontFamily null, so
            // the editor is not called.
            if (parameter is FontFamily)
            {
                fontFamily = parameter as FontFamily;
            }
            else if (parameter is string)
            {
                fontFamily = new FontFamily((string)parameter);
            }

            if (fontFamily != null)
            {
                AssociatedHtmlEditor.SetFontFamily(fontFamily);
            }
        }

        protected override void OnUpdateCommandsState()
        {
            FontFamily fontFamily = null;
            // A construction failure, such as a null font name, is swallowed and leaves fontFamily
            // null, which is then published as the new value.
            try
            {
                fontFamily = new FontFamily(CommandsState.FontName);
            }
            catch
            {
            }

            // Raised on every update, even when the family has not changed. lastValue is assigned
            // afterwards, so handlers still see the old value in it.
            OnFontFamilyChanged(new PropertyChangedEventArgs<FontFamily>(lastValue, fontFamily));
            lastValue = fontFamily;
        }

        public event EventHandler<PropertyChangedEventArgs<FontFamily>> FontFamilyChanged;

        protected virtual void OnFontFamilyChanged(PropertyChangedEventArgs<FontFamily> e)
        {
            FontFamilyChanged?.Invoke(this, e);
        }
    }
}
