/*
 * Abstract MVVM Light view-model base that adds no members; subclasses supply all behavior.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalreRex.Framework;


namespace GalreRex.Mail.Wpf.ViewModels.FileMenu
{
    public abstract class InfoPageItemViewModel : ViewModelBase
    {
        protected InfoPageItemViewModel()
        {
        }
    }
}
