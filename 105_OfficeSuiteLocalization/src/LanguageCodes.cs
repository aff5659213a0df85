/*
 * Returns a new list of the input languages installed on the system, as Windows Forms reports
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace OfficeSuite.Localization
{
    public class LanguageCodes
    {

        public static List<InputLanguage> GetCurrentKeyboardLanguages()
        {
            return System.Windows.Forms.InputLanguage.InstalledInputLanguages.OfType<InputLanguage>().ToList();
        }
    }
}
