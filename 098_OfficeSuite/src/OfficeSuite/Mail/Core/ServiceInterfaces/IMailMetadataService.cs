/*
 * Loads and saves two kinds of per-message metadata, composition metadata and address group
 * metadata, each as a Load/Save pair keyed by the same summary id.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core.ServiceInterfaces;

public interface IMailMetadataService
{
    ICompositionMetadata LoadMailCompositionMetadata(ulong summaryId);

    void SaveMailCompositionMetadata(ulong summaryId, ICompositionMetadata compositionMetadata);

    IEnumerable<MailMessageAddressGroupMetadata> LoadAddressGroupMetadatas(ulong summaryId);

    void SaveAddressGroupMetadatas(ulong summaryId, IEnumerable<MailMessageAddressGroupMetadata> groupMetadatas);
}
