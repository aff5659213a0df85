/*
 * Base view model for a name/value row. Only PropertyValue raises change notification, so later
 * changes to PropertyName or AutomationId are not pushed to bound views.
 */
using Prism.Mvvm;

namespace MiraLor
{
    public class FileMenuInfoPropertyViewModel : BindableBase
    {
        public string PropertyName { get; set; }

        private string propertyValue;
        public string PropertyValue
        {
            get => this.propertyValue;
            set => this.SetProperty(ref this.propertyValue, value);
        }

        public string AutomationId { get; set; }
    }
}
