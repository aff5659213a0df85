/*
 * Exposes the current author as a read-only OfficeAuthorModel property.
 */
using MiraLor.Banderols.UI.ProofingOptionsBanderol;

namespace MiraLor
{
    public interface ICurrentAuthorProvider
    {
        OfficeAuthorModel CurrentAuthor { get; }
    }
}
