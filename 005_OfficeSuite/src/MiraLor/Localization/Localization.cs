/*
 * Localizes a resource name by looking it up through LStr in the application resources.
 */
using MiraLor;
using System.Windows;

namespace MiraLor.Localization
{
    public class Localization : ILocalization
    {
        public string Localize(string resName)
        {
            return Application.Current.Resources.LStr(resName);
        }
    }
}
