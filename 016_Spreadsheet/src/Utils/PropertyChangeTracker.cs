using System.Collections.Generic;

namespace Spreadsheet.Utils
{
    /// <summary>
    /// Collects the names of the properties that a new format value changes, so that a bindable format can swap its
    /// data first and raise PropertyChanged for those names afterwards, each once, in the order they were tracked.
    /// </summary>
    public class PropertyChangeTracker
    {
        public readonly List<string> updatedProperties = new List<string>();

        public void Track(string propertyName, bool changed)
        {
            if (changed && !updatedProperties.Contains(propertyName))
            {
                updatedProperties.Add(propertyName);
            }
        }
    }
}
