/*
 * Immutable struct bundling a cloud node with two flags for a move or rename; the constructor sets
 * all three get-only properties once, and a default instance leaves both flags false.
 */
using Synchronizer.Common;

namespace Synchronizer.Core.CommandsParameters
{
    public struct IncomingMoveRenameParameters
    {
        public IncomingMoveRenameParameters(CloudNode cloudNode, bool useTempName,
            bool hasFollowingCommandsAffectingSamePath)
        {
            CloudNode = cloudNode;
            UseTempName = useTempName;
            HasFollowingCommandsAffectingSamePath = hasFollowingCommandsAffectingSamePath;
        }

        public CloudNode CloudNode { get; }

        public bool UseTempName { get; }

        public bool HasFollowingCommandsAffectingSamePath { get; }
    }
}
