/*
 * Abstract base for watermark banners: each subclass supplies text, button text, command and an
 * automation prefix.
 */
using System.Windows.Input;

namespace MiraLor.Banderols.UI.MonetizationWatermarkBanderol
{
    public abstract class MonetizationWatermarkBanderolViewModelBase : BanderolViewModel
    {
        protected MonetizationWatermarkBanderolViewModelBase() : base()
        {
        }

        public abstract string Text { get; }

        public abstract string ActionText { get; }

        public abstract ICommand ActionCommand { get; }

        protected abstract string AutomationIdPrefix { get; }

        /// <summary>
        /// Appends a suffix to the prefix; prefix "MonetizationUpgradeBanderol" gives
        /// "MonetizationUpgradeBanderolText".
        /// </summary>
        public string TextAutomationId => AutomationIdPrefix + "Text";

        public string ButtonAutomationId => AutomationIdPrefix + "Button";
    }
}
