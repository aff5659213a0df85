/*
 * Holds two lookups of cloud nodes, one keyed by node key and one by path. Both start empty and
 * stay mutable for callers to fill.
 */
using System.Collections.Generic;

using Synchronizer.Common;

namespace Synchronizer.Core.Data
{
    public class CloudNodesMap
    {
        public CloudNodesMap()
        {
            this.KeyMap = new Dictionary<string, CloudNode>();
            this.PathMap = new Dictionary<string, CloudNode>();
        }

        public Dictionary<string, CloudNode> KeyMap { get; }

        public Dictionary<string, CloudNode> PathMap { get; }
    }
}
