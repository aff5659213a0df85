/*
 * Signature repository that adds a lookup by SignatureFlags; because it is a flags enum, the
 * argument can combine bits.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Storage.RepositoryInterfaces
{
    public interface ISignatureRepository : IDataRepository<Signature, SignatureColumn>
    {
        IReadOnlyList<Signature> FindByFlags(SignatureFlags flag);
    }

}
