/*
 * Resolves a resource as an LString from the given dictionary, or else from the application
 * resources, and converts it to string.
 */
using OfficeSuite.Localization;
using System.Windows;

namespace MiraLor
{
    public static class LStrExtensions
    {
        public static string LStr(this ResourceDictionary dict, string resName)
        {
            LString ret = dict[resName] as LString;

            if (ret == null)
            {
                ret = Application.Current.Resources[resName] as LString;
            }

            return (string)ret;
        }
    }
}
