/*
 * Wraps a Certificate for a tree view. The header text is computed once at construction, Children
 * starts empty for callers to fill, and ChainStatus reads straight through to the item.
 */
using System.Collections.ObjectModel;
using PDF;
using PDFCommon.Utils;

namespace PDFCommon.ViewModels
{
    public class CertificateViewModel : TreeItemViewModelBase<Certificate>
    {
        public CertificateViewModel(Certificate item) : base(item)
        {
            this.Children = new ObservableCollection<CertificateViewModel>();
            this.Header = DigitalSignaturesHelper.GetSignerInfo(this.Item);
        }

        public ObservableCollection<CertificateViewModel> Children { get; }

        public string Header { get; }

        public CertificateStatus ChainStatus => this.Item.ChainStatus;
    }
}
