/*
 * Views a button form field widget. It drops the rollover appearance, accepts Enter as activation,
 * and forwards each click to the widget. A click made while read-only is remembered and replayed
 * once read-only clears, as long as keyboard focus stays within the control.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace PDF.Controls.Annotations
{
    public class ButtonWidget : WidgetView
    {
        /// <summary>
        /// Set by a click made while read-only; cleared when it is replayed or when keyboard focus
        /// leaves.
        /// </summary>
        private bool mClicked;

        public ButtonWidget()
        {
            KeyboardNavigation.SetAcceptsReturn(this, true);
        }

        public override PDF.Annotation.AppearanceMode GetAppearanceMode()
        {
            if (IsPressed)
                return PDF.Annotation.AppearanceMode.Down;

            return PDF.Annotation.AppearanceMode.Normal;
        }

        /// <summary>
        /// Push buttons are never highlighted; other button fields follow the base rule.
        /// </summary>
        public override bool IsHighlighted
        {
            get
            {
                if (!base.IsHighlighted)
                    return false;

                return (Widget.Field as PDF.ButtonFormField).IsPushButton == false;
            }
        }

        internal override void OnClick()
        {
            base.OnClick();

            if (IsReadOnly)
            {
                mClicked = true;
                return;
            }

            try
            {
                // Exceptions from the widget's click are swallowed, so Click subscribers have
                // already run.
                Widget.Click();
            }
            catch (Exception ) {  }
        }

        internal override void OnIsReadOnlyChanged()
        {
            base.OnIsReadOnlyChanged();

            if (IsReadOnly == false && mClicked)
            {
                mClicked = false;

                try
                {
                    Widget.Click();
                }
                catch (Exception ) {  }
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);

            if (IsKeyboardFocusWithin == false)
                mClicked = false;
        }
    }
}
