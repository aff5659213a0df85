/*
 * Declares a bindable view model with only an empty parameterless constructor and no state.
 */
using Microsoft.Extensions.Logging;
using OfficeSuite.Framework.Wpf.Converters;
using OfficeSuite.Mail.Wpf.Events;
using Prism.Mvvm;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailMessageAddressViewModel : BindableBase
    {
        public MailMessageAddressViewModel()
        {
        }
    }
}
