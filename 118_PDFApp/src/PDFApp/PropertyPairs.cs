/*
 * Maps property names to values for one editor type's defaults.
 */
using System.Collections.Generic;
using MiraLor.ImageEditor;

namespace PDFApp
{
    public class PropertyPairs : Dictionary<string, object>
    {
        public PropertyPairs()
        {
        }
    }
}
