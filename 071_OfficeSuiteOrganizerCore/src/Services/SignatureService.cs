/*
 * Reads and writes signatures through the Signatures set of the storage context, wrapping each
 * single item in an array for the set's insert, update and delete calls. User-defined signatures
 * are removed outright, while system-default ones are only marked deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Core.Services
{
    internal class SignatureService : ISignatureService
    {
        private readonly IAppStoreDbContext storageContext;

        public SignatureService(IAppStoreDbContext storageContext)
        {
            this.storageContext = storageContext;
        }

        public IEnumerable<Signature> GetAll()
        {
            // Loads every signature and sorts them by Id ascending into a new list.
            var userSignatures = storageContext.Signatures.AsEnumerable()
                .ToList().OrderBy(x => x.Id).ToList();
            return userSignatures;
        }

        public Signature? GetSystemDefaultSignature()
        {
            // Returns the first signature with the SystemDefault flag in the store's order,
            // whether or not it also carries the Deleted flag.
            return storageContext.Signatures.AsEnumerable()
                .Where(x => x.Type.HasFlag(SignatureFlags.SystemDefault))
                .FirstOrDefault();
        }

        public Signature? Get(ulong signatureId)
        {
            var signature = storageContext.Signatures.Find(signatureId);
            return signature;
        }
        public string? GetContent(ulong signatureId)
        {
            var signature = storageContext.Signatures.Find(signatureId);
            return signature?.Content;
        }

        public void Update(Signature signature)
        {
            storageContext.Signatures.Update(new[] { signature });
        }

        public void UpdateContent(ulong signatureId, string content)
        {
            var signature = storageContext.Signatures.Find(signatureId);
            // An unknown id leaves storage unchanged.
            if (signature != null)
            {
                signature.Content = content;
                storageContext.Signatures.Update(new[] { signature });
            }
        }

        public void Insert(Signature signature)
        {
            storageContext.Signatures.Insert(new[] { signature });
        }

        public void InsertWithContent(Signature signature, string content)
        {
            // Sets the content on the passed object itself before inserting it.
            signature.Content = content;
            storageContext.Signatures.Insert(new[] { signature });
        }

        public void Delete(ulong signatureId)
        {
            var signature = storageContext.Signatures.Find(signatureId);
            if (signature != null)
            {
                // The UserDefined check comes first, so a signature flagged both ways is deleted
                // rather than marked, and one with neither flag is left untouched.
                if (signature.Type.HasFlag(SignatureFlags.UserDefined))
                    storageContext.Signatures.Delete(new[] { signature });
                else if (signature.Type.HasFlag(SignatureFlags.SystemDefault))
                {
                    // Adds the Deleted flag and keeps the record in storage.
                    signature.Type |= SignatureFlags.Deleted;
                    storageContext.Signatures.Update(new[] { signature });
                }
            }
        }
    }
}
