/*
 * Binds the language change dialog to the generic dialog action with an untyped result.
 */
namespace MiraLor.Actions;

internal class ShowLanguageChangeDialogAction : ShowDialogAction<LanguageChangeDialog, object>
{
}
