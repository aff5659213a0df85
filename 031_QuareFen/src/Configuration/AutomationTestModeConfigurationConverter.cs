/*
 * Turns a configuration XML element into an AutomationTestModeConfiguration, reading the master
 * switch from an Enabled attribute and each feature flag from a child element. Any input that is
 * not an XElement yields the shared Disabled instance, and any flag that is missing or unparsable
 * reads as false.
 */
using System.Xml.Linq;

namespace QuareFen.Configuration
{
    /// <summary>
    /// Converts a <see cref="XElement"/> into a <see cref="AutomationTestModeConfiguration"/>.
    /// </summary>
    public class AutomationTestModeConfigurationConverter : IValueConverter<AutomationTestModeConfiguration>
    {
        /// <inheritdoc cref="IValueConverter{TValue}"/>
        public AutomationTestModeConfiguration Convert(object value)
        {
            if (value is not XElement element)
            {
                return AutomationTestModeConfiguration.Disabled;
            }

            // Enabled comes from an attribute and the other flags come from child elements, so an
            // element with Enabled="true" and only an EnableDialogs child holding true gives
            // IsEnabled true with only dialogs enabled.
            return new AutomationTestModeConfiguration(
                isEnabled: ReadBool(element.Attribute("Enabled")?.Value),
                enableDialogs: ReadBool(element.Element("EnableDialogs")?.Value),
                enableCallouts: ReadBool(element.Element("EnableCallouts")?.Value),
                enablePostLoadActions: ReadBool(element.Element("EnablePostLoadActions")?.Value),
                enableCustomNotifications: ReadBool(element.Element("EnableCustomNotifications")?.Value),
                enableHeaderActions: ReadBool(element.Element("EnableHeaderActions")?.Value),
                enableScrollPageIndicator: ReadBool(element.Element("EnableScrollPageIndicator")?.Value),
                enablePinToTaskbarPrompt: ReadBool(element.Element("EnablePinToTaskbarPrompt")?.Value));
        }

        private static bool ReadBool(string rawValue)
        {
            // bool.TryParse returns false for null or for text such as "yes", so an absent node
            // and an unreadable value both end up false.
            return bool.TryParse(rawValue, out var b) && b;
        }
    }
}
