/*
 * Declares a void delegate type whose only argument is a language code string.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace MiraLor.Banderols.UI.ProofingOptionsBanderol
{
    public delegate void DictionaryDownloadedHandler(string languageCode);
}
