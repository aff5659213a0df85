/*
 * Dialog result handing back CartParams and a screen name string, both set once in the
 * constructor, for the caller to act on.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.BrivoVia.Upgrade;

namespace SynchronizerApp.Dialogs.DialogResults
{
    public class WpfGoPremiumDialogResult : IDialogResult
    {
        public WpfGoPremiumDialogResult(CartParams cartParams, string screenName)
        {
            CartParams = cartParams;
            ScreenName = screenName;
        }

        public CartParams CartParams { get; }

        public string ScreenName { get; }
    }
}
