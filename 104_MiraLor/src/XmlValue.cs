namespace MiraLor
{
    /// <summary>
    /// A print-schema option name as a printer's capabilities give it ("psk:Tray1"): the name, its
    /// namespace prefix and the namespace that prefix stands for.
    /// </summary>
    public struct XmlValue
    {
        public string Value { get; set; }

        public string Prefix { get; set; }

        public string NamespaceUri { get; set; }

        /// <summary>The name without its prefix: "Tray1" for "psk:Tray1".</summary>
        public string ValueNoPrefix => Value?.Substring(Value.IndexOf(':') + 1);
    }
}
