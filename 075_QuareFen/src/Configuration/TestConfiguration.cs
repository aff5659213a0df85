/*
 * Reads typed values from the child elements of the root of the document that the provider
 * supplies, using the key as the element name. Each read asks the provider for the document again,
 * so a reloading provider can change the answers between calls.
 */
namespace QuareFen.Configuration
{
    using System;
    using System.Xml.Linq;

    public class TestConfiguration : ITestConfiguration
    {
        private readonly IXDocumentProvider documentProvider;

        public TestConfiguration(IXDocumentProvider documentProvider)
        {
            this.documentProvider = documentProvider;
        }

        public bool TryReadValue<T>(string key, IValueConverter<T>? valueConverter, out T value)
        {
            value = default!;

            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException($"'{nameof(key)}' cannot be null or whitespace.", nameof(key));
            }

            XDocument? document = this.documentProvider.GetDocument();

            // Only direct children of the root are searched; a missing document, root or element
            // all give false.
            XElement? element = document?.Root?.Element(key);

            if (element == null)
            {
                return false;
            }

            // A converter receives the whole element, so the whitespace check below applies only
            // when no converter is given.
            if (valueConverter != null)
            {
                return ValueConvert.TryConvert(element, valueConverter, out value);
            }

            if (string.IsNullOrWhiteSpace(element.Value))
            {
                return false;
            }

            return ValueConvert.TryConvert(element.Value, out value);
        }

        public bool TryReadValue<T>(string key, out T value)
        {
            return this.TryReadValue(key, valueConverter: null, out value);
        }

        public bool HasTestConfigFile => this.documentProvider.FileExists();
    }
}
