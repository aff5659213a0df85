using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    public class EulaDialogResult : IDialogResult
    {
        public EulaDialogResult(bool isEulaAccepted)
        {
            IsEulaAccepted = isEulaAccepted;
        }

        public bool IsEulaAccepted { get; }
    }
}
