/*
 * Applies a font size to the editor and republishes the size from each editor state update through
 * FontSizeChanged, with the previous and current values.
 */
using System;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class ChangeFontSizeCommand : CommandBase
    {
        public float lastValue;
        public ChangeFontSizeCommand(HtmlEditor htmlEditor)
            : base(htmlEditor)
        {
        }

        /// <summary>
        /// Passed unchanged to SetFontSize on every execution.
        /// </summary>
        public bool TakeSnapshot { get; set; }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // The parameter must be a boxed float; an int, a double or a string makes this cast
            // throw InvalidCastException.
            float fontSize = (float)parameter;
            AssociatedHtmlEditor.SetFontSize(fontSize, TakeSnapshot);
        }

        protected override void OnUpdateCommandsState()
        {
            float fontSize = CommandsState.FontSize;
            // Raised on every update even if the size has not changed. lastValue starts at 0, so
            // the first event reports 0 as the old size.
            OnFontSizeChanged(new PropertyChangedEventArgs<float>(lastValue, fontSize));
            lastValue = fontSize;
        }

        public event EventHandler<PropertyChangedEventArgs<float>> FontSizeChanged;

        protected virtual void OnFontSizeChanged(PropertyChangedEventArgs<float> e)
        {
            FontSizeChanged?.Invoke(this, e);
        }
    }
}
