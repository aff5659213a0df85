namespace OfficeSuite.Mail.Cef
{
    using System;

    /// <summary>
    /// Clipboard related event args.
    /// </summary>
    public class ClipboardDataAvailableEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClipboardDataAvailableEventArgs"/> class.
        /// </summary>
        /// <param name="format">The format.</param>
        internal ClipboardDataAvailableEventArgs(string format)
        {
            // Names the clipboard format requested; set Handled to true once the data has been
            // provided.
            this.Format = format;
        }

        /// <summary>
        /// Gets the format.
        /// </summary>
        /// <value>The format.</value>
        public string Format { get; }

        /// <summary>
        /// Gets or sets a value indicating whether a request for clipboard
        /// data is handled.
        /// </summary>
        public bool Handled { get; set; }
    }
}
