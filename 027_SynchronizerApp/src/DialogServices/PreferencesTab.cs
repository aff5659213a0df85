/*
 * The three tabs a preferences dialog can be opened on.
 */
namespace SynchronizerApp.DialogServices;

public enum PreferencesTab
{
    General,

    Account,

    About
}
