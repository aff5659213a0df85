using System.Windows.Controls;

namespace QuareFen.Wpf.Dialogs
{
    /// <summary>
    /// The base of the check-box message boxes whose own XAML holds the check box, which the subclass hands back.
    /// </summary>
    public abstract class CheckBoxMessageBoxDialog2WindowBase : MessageBoxDialog2Base
    {
        protected abstract CheckBox CheckBox { get; }
    }
}
