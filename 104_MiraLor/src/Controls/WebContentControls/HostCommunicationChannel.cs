/*
 * Turns method calls into .NET events. Close and CartLoaded raise events with no arguments.
 * OpenCart reads four named values from a dynamic argument object and raises OpenCartRequested
 * with them as strings. It then calls Close, so cart handlers run before close handlers.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace MiraLor.Controls.WebContentControls
{
    class HostCommunicationChannel
    {
        public event EventHandler<EventArgs>? CloseRequested;
        public event EventHandler<EventArgs>? CartLoadedRequested;
        public event EventHandler<OpenCartEventArgs>? OpenCartRequested;

        public void Close()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        public void CartLoaded()
        {
            CartLoadedRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// ExpandoObject implements IDictionary&lt;string, object&gt;, which is how it can be
        /// passed to GetValueOrEmpty.
        /// </summary>
        public void OpenCart(ExpandoObject arguments)
        {
            string discountCode = GetValueOrEmpty(arguments, "discountCode");
            string source = GetValueOrEmpty(arguments, "source");
            string hasTrial = GetValueOrEmpty(arguments, "hasTrial");
            string inAppId = GetValueOrEmpty(arguments, "inAppId");

            OpenCartEventArgs eventArgs = new OpenCartEventArgs(discountCode, source, hasTrial, inAppId);

            OpenCartRequested?.Invoke(this, eventArgs);

            this.Close();
        }

        /// <summary>
        /// A missing key or a null value gives an empty string, and any other value gives its
        /// ToString, so a boolean true becomes "True".
        /// </summary>
        private string GetValueOrEmpty(IDictionary<string, object> args, string key)
        {
            string result = string.Empty;

            if (args.TryGetValue(key, out var value))
            {
                result = value?.ToString() ?? string.Empty;
            }

            return result;
        }
    }
}
