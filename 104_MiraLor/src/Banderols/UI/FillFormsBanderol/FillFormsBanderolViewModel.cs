/*
 * Banner view model exposing one localized message, read once when the instance is built.
 */
using QuareFen.Localization.Resources;

namespace MiraLor.Banderols.UI.FillFormsBanderol
{
    public class FillFormsBanderolViewModel : BanderolViewModel
    {
        public string BanderolMessage { get; } = SharedStrings.FillFormsBanderolMessage;
    }
}
