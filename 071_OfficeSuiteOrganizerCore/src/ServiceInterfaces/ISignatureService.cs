/*
 * Declares a store for Signature records. Records are listed, fetched, inserted, updated and
 * deleted by their ulong id, and their text content can be read or written apart from the record
 * itself.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface ISignatureService
    {
        IEnumerable<Signature> GetAll();
        Signature GetSystemDefaultSignature();
        Signature Get(ulong signatureId);
        string GetContent(ulong signatureId);
        void Update(Signature signature);
        void UpdateContent(ulong signatureId, string content);
        void Insert(Signature signature);
        void InsertWithContent(Signature signature, string content);
        void Delete(ulong signatureId);
    }
}
