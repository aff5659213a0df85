using System;

namespace Spreadsheet
{
    /// <summary>
    /// Whether formulas show the function names of the user's language.
    /// </summary>
    [Serializable]
    public class UseLocalizedFunctionsSettings
    {
        public bool UseLocalizedFunctions { get; set; }

        public bool ValueEquals(object obj)
        {
            return obj is UseLocalizedFunctionsSettings otherUseLocalizedFunctionsSettings &&
                   otherUseLocalizedFunctionsSettings.UseLocalizedFunctions == UseLocalizedFunctions;
        }
    }
}
