/*
 * Gives the base action a new GaldeTixDontAskAgainDialog each time it asks for one.
 */
using OfficeSuite.Framework.Wpf.Prism.Dialogs;

namespace OfficeSuite.Mail.Wpf.Core
{
    public class ShowGaldeTixDontAskAgainDialogAction : ShowDialogAction
    {
        protected override IDialog CreateDialog() => new GaldeTixDontAskAgainDialog();
    }
}
