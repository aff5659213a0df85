using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuareFen.Windows.Protocols
{
    /// <summary>
    /// Builds links of the form "scheme:action?key=value&amp;key=value" for a custom protocol, with
    /// escaping chosen once per builder.
    /// </summary>
    public class ProtocolUriBuilder
    {
        string scheme;
        string action;
        private readonly bool urlEscape;
        readonly Dictionary<string, string> parameters;

        public ProtocolUriBuilder(string scheme, string action, bool urlEscape)
        {
            Guard.ArgumentIsNotNullOrEmpty(scheme, nameof(scheme));
            Guard.ArgumentIsNotNullOrEmpty(action, nameof(action));

            // Trailing colons are dropped so "app:" and "app" both give "app:action" rather than a
            // doubled colon.
            this.scheme = scheme.TrimEnd(':');
            this.action = action;
            this.urlEscape = urlEscape;

            this.parameters = new Dictionary<string, string>();
        }

        public ProtocolUriBuilder AddParam(string key, string value)
        {
            if (!string.IsNullOrEmpty(key))
            {
                // A repeated key overwrites the earlier value, so each key appears once; a null or
                // empty key is ignored.
                this.parameters[key] = value;
            }

            return this;
        }

        /// <returns>A formatted string with the current protocol parameters</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append($"{this.scheme}:{this.action}");

            // With no parameters no "?" is written, giving just "scheme:action".
            if (this.parameters.Count > 0)
            {
                sb.Append("?");
                // Keys and values are escaped separately so "=" and "&" inside them cannot split a
                // pair when escaping is on; pairs follow the dictionary's order.
                var query = String.Join("&", this.parameters.Select(p => $"{this.escapeString(p.Key)}={this.escapeString(p.Value)}"));
                sb.Append(query);
            }

            return sb.ToString();
        }

        /// <returns>A formatted string with the current protocol parameters</returns>
        public string Build()
        {
            return ToString();
        }

        /// <returns>A <see cref="Uri"/> representation of the protocol</returns>
        public Uri ToUri()
        {
            // Throws UriFormatException if the built string is not a valid absolute URI, which can
            // happen when escaping is off.
            return new Uri(ToString());
        }

        private string escapeString(string s)
        {
            if (!this.urlEscape)
            {
                // A null value becomes an empty string, so the pair is written as "key=".
                return s ?? "";
            }

            // Example: "a b&c" becomes "a%20b%26c".
            return Uri.EscapeDataString(s ?? "");
        }
    }

    /// <summary>
    /// Contains extensions for the <see cref="ProtocolUriBuilder"> class</see>, providing methods to configure specific parameters for the protocol.
    /// Examples:
    ///     SetProcessId - Set the ID of a process
    /// </summary>
    public static class ProtocolUriBuilderExtensions
    {
        /// <returns>The <see cref="ProtocolUriBuilder">builder</see> instance</returns>
        public static ProtocolUriBuilder SetProcessId(this ProtocolUriBuilder builder, int pid)
        {
            builder.AddParam("process-id", pid.ToString());
            return builder;
        }

        /// <returns>The <see cref="ProtocolUriBuilder">builder</see> instance</returns>
        public static ProtocolUriBuilder SetModule(this ProtocolUriBuilder builder, string module)
        {
            builder.AddParam("module", module);
            return builder;
        }
    }
}
