/*
 * Adapts the InternationalStrings resource class to ResourceManagerBase; because CultureInfo reads
 * and writes the static InternationalStrings.Culture, setting it changes the culture for every
 * user of those strings.
 */
using System.Globalization;
using QuareFen.Core;
using QuareFen.Localization.Resources;
using System.Resources;

namespace OfficeSuite.Localization
{
    public class InternationalResourceManager : ResourceManagerBase
    {
        public override CultureInfo CultureInfo
        {
            get
            {
                return InternationalStrings.Culture;
            }

            set
            {
                InternationalStrings.Culture = value;
            }
        }

        protected override System.Resources.ResourceManager ResourceManager
        {
            get
            {
                return InternationalStrings.ResourceManager;
            }
        }
    }

}
