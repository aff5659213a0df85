/*
 * Outcomes of a recovery claim: not for recovery, claimed, or claimed by another.
 */
namespace MiraLor
{
    public enum RecoveryClaimResult
    {
        NotForRecovery = 0,
        Claimed = 1,
        ClaimedByOther = 2,
    }
}
