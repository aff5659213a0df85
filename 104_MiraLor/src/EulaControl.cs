using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

using QuareFen.Logging;

namespace MiraLor
{
    /// <summary>
    /// Represents a custom EULA (End User License Agreement) control that displays RTF content with accept/decline buttons.
    /// </summary>
    public class EulaControl : Control
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="AcceptCommand"/> dependency property. Executed when the user accepts the EULA.
        /// </summary>
        public static readonly DependencyProperty AcceptCommandProperty
            = DependencyProperty.Register(nameof(AcceptCommand), typeof(ICommand), typeof(EulaControl));

        /// <summary>
        /// Identifies the <see cref="DeclineCommand"/> dependency property. Executed when the user declines the EULA.
        /// </summary>
        public static readonly DependencyProperty DeclineCommandProperty
            = DependencyProperty.Register(nameof(DeclineCommand), typeof(ICommand), typeof(EulaControl));

        /// <summary>
        /// Identifies the <see cref="RtfUri"/> dependency property. The resource URI of the RTF file to display.
        /// </summary>
        public static readonly DependencyProperty RtfUriProperty
            = DependencyProperty.Register(nameof(RtfUri), typeof(Uri), typeof(EulaControl), new PropertyMetadata(null, RtfUriChangedCallback));

        /// <summary>
        /// Identifies the <see cref="Title"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty
            = DependencyProperty.Register(nameof(Title), typeof(string), typeof(EulaControl));

        /// <summary>
        /// Identifies the <see cref="SubTitle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SubTitleProperty
            = DependencyProperty.Register(nameof(SubTitle), typeof(string), typeof(EulaControl));

        #endregion  // Dependency Properties

        #region Private members

        /// <summary>
        /// Rich text box control used to display the EULA text.
        /// </summary>
        protected RichTextBox richTextBox;

        /// <summary>
        /// Action that initializes the rich text box content with the EULA text.
        /// This action is deferred until the control template is applied.
        /// </summary>
        private Action<Uri> defferedRichTextBoxInit;

        #endregion  // Private members

        #region Public members

        /// <summary>
        /// Gets or sets the decline command.
        /// </summary>
        /// <value>
        /// The decline command.
        /// </value>
        public ICommand DeclineCommand
        {
            get { return (ICommand)this.GetValue(DeclineCommandProperty); }
            set { this.SetValue(DeclineCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the accept command.
        /// </summary>
        /// <value>
        /// The accept command.
        /// </value>
        public ICommand AcceptCommand
        {
            get { return (ICommand)this.GetValue(AcceptCommandProperty); }
            set { this.SetValue(AcceptCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Uri of the RTF file that contains EULA text.
        /// </summary>
        /// <value>
        /// The RTF uri.
        /// </value>
        public Uri RtfUri
        {
            get { return (Uri)this.GetValue(RtfUriProperty); }
            set { this.SetValue(RtfUriProperty, value); }
        }

        /// <summary>
        /// Gets or sets the EULA title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the EULA subtitle.
        /// </summary>
        /// <value>
        /// The sub title.
        /// </value>
        public string SubTitle
        {
            get { return (string)this.GetValue(SubTitleProperty); }
            set { this.SetValue(SubTitleProperty, value); }
        }

        /// <summary>
        /// Called each time a new control template is applied to the control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Save visual template controls
            this.richTextBox = (RichTextBox)this.GetTemplateChild("PART_RichTextBox");

            // Initialize rich text box only if deffered callback is set
            // in case assignment of RtfUri is done BEFORE the control is initialized
            this.defferedRichTextBoxInit?.Invoke(this.RtfUri);

            // The handler unsubscribes itself, so it runs once per subscription.
            this.Unloaded += this.EulaControl_Unloaded;
        }

        #endregion  // Public members

        #region Private implementation

        /// <summary>
        /// Event handler for the control unloaded event; detaches the hyperlink event handlers.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs"/> instance containing the event data.
        /// </param>
        private void EulaControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= this.EulaControl_Unloaded;

            // Detaching on unload drops the control's handlers from the document's hyperlinks.
            this.DetachHyperlinkEventHandlers();

            // Reattach when the control is loaded again.
            this.Loaded -= this.EulaControl_Loaded;
            this.Loaded += this.EulaControl_Loaded;
        }

        /// <summary>
        /// Event handler for the control loaded event after an unload; reattaches the hyperlink event handlers.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs"/> instance containing the event data.
        /// </param>
        private void EulaControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= this.EulaControl_Loaded;
            this.AttachHyperlinkEventHandlers();
            this.Unloaded -= this.EulaControl_Unloaded;
            this.Unloaded += this.EulaControl_Unloaded;
        }

        /// <summary>
        /// Called when RtfUri property changes.
        /// </summary>
        /// <param name="dependencyObj">The dependency object.</param>
        /// <param name="args">
        /// The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data
        /// with old and new values.
        /// </param>
        private static void RtfUriChangedCallback(DependencyObject dependencyObj, DependencyPropertyChangedEventArgs args)
        {
            // A null new value is ignored, and the loaded content stays as it was.
            if (dependencyObj is EulaControl eulaControl
                && args.NewValue is Uri uri)
            {
                eulaControl.RequestInitRichTextBox(uri);
            }
        }

        /// <summary>
        /// Requests to initialize rich text box with EULA text
        /// either immediately or refers to deferred execution.
        /// </summary>
        /// <param name="uri">The EULA's RTF full resource Uri.</param>
        private void RequestInitRichTextBox(Uri uri)
        {
            // The rich text box exists only after OnApplyTemplate, so an earlier assignment must
            // be deferred.
            if (this.richTextBox != null)
            {
                InitRichTextBox(uri);
            }
            else
            {
                // RtfUri can be assigned before the control is initialized
                this.defferedRichTextBoxInit = InitRichTextBox;
            }
        }

        /// <summary>
        /// Attaches event handlers.
        /// </summary>
        private void AttachHyperlinkEventHandlers()
        {
            // Attach to each hyperlink defined in RTF document
            foreach (Hyperlink hyperlink in this.GetAllHyperlinks())
            {
                // Removing before adding keeps each hyperlink at one subscription, even if this
                // runs more than once over the same document.
                hyperlink.RequestNavigate -= this.Hyperlink_RequestNavigate;
                hyperlink.RequestNavigate += this.Hyperlink_RequestNavigate;
            }
        }

        /// <summary>
        /// Detaches event handlers.
        /// </summary>
        private void DetachHyperlinkEventHandlers()
        {
            // Detach from each hyperlink defined in RTF document
            foreach (Hyperlink hyperlink in this.GetAllHyperlinks())
            {
                hyperlink.RequestNavigate -= this.Hyperlink_RequestNavigate;
            }
        }

        /// <summary>
        /// Enumerates through all hyperlinks defined in RTF document.
        /// </summary>
        /// <returns>
        /// IEnumerable of Hyperlink objects.
        /// </returns>
        private IEnumerable<Hyperlink> GetAllHyperlinks()
        {
            // Before the template is applied there is no rich text box, so the enumeration is
            // empty.
            if (this.richTextBox != null)
            {
                // Only hyperlinks that are direct inlines of top-level paragraphs are yielded;
                // links nested in spans, lists, tables or sections are not reached.
                foreach (Block block in this.richTextBox.Document.Blocks)
                {
                    if (block is Paragraph paragraph)
                    {
                        foreach (Inline inline in paragraph.Inlines)
                        {
                            if (inline is Hyperlink hyperlink)
                            {
                                yield return hyperlink;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for request navigate of a hyperlink to open the link with default browser.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">
        /// The <see cref="RequestNavigateEventArgs"/> instance containing the event data.
        /// It contains the navigation Uri.
        /// </param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // A relative Uri here has no AbsoluteUri and throws, which lands in the catch.
                // UseShellExecute must be true on .NET, where it defaults to false, for a URL to
                // open in the default browser.
                ProcessStartInfo psi = new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true };
                Process.Start(psi);
                // Set only after the process starts, so a failed launch leaves the event
                // unhandled.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed so a bad link never takes down the EULA
                // screen.
                Log.WriteRelease(nameof(EulaControl), $"Failed to open link with error {ex}.");
            }
        }

        /// <summary>
        /// Initializes the rich text box by loading the content from the Rtf file.
        /// </summary>
        /// <param name="uri">The EULA's RTF resource Uri.</param>
        private void InitRichTextBox(Uri uri)
        {
            // The Uri must name a resource packaged with the application. If none is found, this
            // line throws, and the exception reaches the RtfUri setter or OnApplyTemplate.
            using (Stream stream = Application.GetResourceStream(uri).Stream)
            {
                // Loading over the whole range replaces all content, so hyperlinks from a previous
                // document are discarded with it.
                new TextRange(this.richTextBox.Document.ContentStart, this.richTextBox.Document.ContentEnd)
                    .Load(stream, DataFormats.Rtf);
            }

            // Clear delegate to indicate that loading is done
            this.defferedRichTextBoxInit = null;

            // Hyperlinks exist only once the RTF has been loaded, so attaching must come after
            // Load.
            this.AttachHyperlinkEventHandlers();
        }
        #endregion  // Private implementation
    }
}
