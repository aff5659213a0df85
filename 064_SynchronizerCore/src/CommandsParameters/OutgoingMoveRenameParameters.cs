/*
 * Immutable struct bundling a local node identifier with two flags for a move or rename; the
 * constructor sets all three get-only properties once, so a copy can never change, and a default
 * instance leaves both flags false.
 */
using Synchronizer.Core.Data;

namespace Synchronizer.Core.CommandsParameters
{
    public struct OutgoingMoveRenameParameters
    {
        public OutgoingMoveRenameParameters(LocalNodeIdentifier nodeIdentifier, bool useTempName,
            bool hasFollowingCommandsAffectingSamePath)
        {
            NodeIdentifier = nodeIdentifier;
            UseTempName = useTempName;
            HasFollowingCommandsAffectingSamePath = hasFollowingCommandsAffectingSamePath;
        }

        public LocalNodeIdentifier NodeIdentifier { get; }

        public bool UseTempName { get; }

        public bool HasFollowingCommandsAffectingSamePath { get; }
    }
}
