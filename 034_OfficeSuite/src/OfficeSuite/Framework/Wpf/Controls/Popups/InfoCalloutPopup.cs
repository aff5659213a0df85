/*
 * A popup that hosts an info callout filled from its Title, Text, PopupId and HelpUrl properties,
 * and reopens itself when it is loaded again if its callout is still open. CreateCallout builds
 * the callout and keeps it in a field. ConfigureCallout then copies the properties onto it and
 * subscribes to its Closed event, so CreateCallout must run first because ConfigureCallout
 * dereferences that field. When the callout closes, the popup detaches and closes itself.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace OfficeSuite.Framework.Wpf.Controls.Popups
{
    [ContentProperty("Child")]
    [DefaultProperty("Child")]
    public class InfoCalloutPopup : CalloutPopup
    {
        /// <summary>
        /// Set when the control is unloaded, so the next Loaded event is treated as a reload rather
        /// than the first load.
        /// </summary>
        private bool unloaded;
        private Callouts.InfoCallout callout;
        public InfoCalloutPopup()
        {
            this.Loaded += CalloutPopup_Loaded;
            this.Unloaded += CalloutPopup_Unloaded;
        }

        private void CalloutPopup_Unloaded(object sender, RoutedEventArgs e)
        {
            unloaded = true;
        }

        private void CalloutPopup_Loaded(object sender, RoutedEventArgs e)
        {
            // On the first load nothing happens, because the flag is still false.
            if (unloaded)
            {
                // The popup is reopened only if the callout has not been closed and the popup is
                // not already open. The flag is cleared either way.
                if (!callout.IsClosed && !IsOpen)
                {
                    IsOpen = true;
                }

                unloaded = false;
            }
        }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(InfoCalloutPopup), new PropertyMetadata(null));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(InfoCalloutPopup), new PropertyMetadata(null));
        public static readonly DependencyProperty PopupIdProperty = DependencyProperty.Register("PopupId", typeof(string), typeof(InfoCalloutPopup), new PropertyMetadata(null));
        public static readonly DependencyProperty HelpUrlProperty = DependencyProperty.Register("HelpUrl", typeof(string), typeof(InfoCalloutPopup), new PropertyMetadata(null));

        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public string PopupId
        {
            get { return (string)this.GetValue(PopupIdProperty); }
            set { this.SetValue(PopupIdProperty, value); }
        }

        public string HelpUrl
        {
            get { return (string)this.GetValue(HelpUrlProperty); }
            set { this.SetValue(HelpUrlProperty, value); }
        }

        public override Callouts.Callout CreateCallout()
        {
            // The callout is kept in a field so that ConfigureCallout, the Loaded handler and
            // Callout_Closed all act on the same instance.
            callout = new Callouts.InfoCallout();
            return callout;
        }

        public override void ConfigureCallout()
        {
            // Subscribing here means each ConfigureCallout call adds one handler, which
            // Callout_Closed removes again.
            callout.Closed += Callout_Closed;
            callout.PopupId = this.PopupId;
            callout.Title = this.Title;
            callout.Text = this.Text;
            callout.HelpUrl = this.HelpUrl;
            base.ConfigureCallout();
        }

        private void Callout_Closed(object sender, EventArgs e)
        {
            // The handler detaches itself first, so a later ConfigureCallout on the same callout
            // does not leave two handlers attached.
            callout.Closed -= Callout_Closed;
            Close(true, false);
        }
    }
}
