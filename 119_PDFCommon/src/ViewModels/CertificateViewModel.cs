/*
 * Wraps a certificate as a tree node for display: the header text comes from the signer info of
 * the wrapped certificate, and the chain status is read straight from it.
 */
using System.Collections.ObjectModel;
using PDF;
using PDFCommon.Utils;
using Fluent;

namespace PDFCommon.ViewModels
{
    public class CertificateViewModel : TreeItemViewModelBase<Certificate>
    {
        private bool isSelected;

        public CertificateViewModel(Certificate item) : base(item)
        {
            // Starts empty; child nodes are added to this collection after construction.
            Children = new ObservableCollection<CertificateViewModel>();
            Header = DigitalSignaturesHelper.GetSignerInfo(Item);
        }

        public ObservableCollection<CertificateViewModel> Children { get; }

        public string Header { get; }
        public CertificateStatus ChainStatus => Item.ChainStatus;
    }

}
