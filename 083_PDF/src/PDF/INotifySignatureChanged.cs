/*
 * Defines a single callback that receives a signature id and a parent id.
 */
using PDF;

namespace PDF
{
    public interface INotifySignatureChanged
    {
        void SignatureChanged(ObjectId signatureId,
                              ObjectId parentId);
    }
}
