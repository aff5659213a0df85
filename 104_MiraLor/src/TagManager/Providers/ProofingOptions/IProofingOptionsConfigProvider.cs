/*
 * Contract returning the proofing options configuration.
 */
using OfficeSuite.TagManager.ProofingOptions;

namespace MiraLor.TagManager.Providers.ProofingOptions;

public interface IProofingOptionsConfigProvider
{
    public ProofingOptionsConfiguration GetProofingOptionsConfig();
}
