/*
 * Helpers for synchronization: a state lookup that yields default instead of throwing for an
 * absent node, and a membership test over change types.
 */
using Synchronizer.Common;
using Synchronizer.Core.Comparison;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synchronizer.Core.Synchronization
{
    public static class NodeExtensions
    {
        public static NodeState<T> GetState<T>(this T node, IReadOnlyDictionary<T, NodeState<T>> stateDictionary)
            where T : BaseNode
        {
            stateDictionary.TryGetValue(node, out NodeState<T> currentState);
            return currentState;
        }

        public static bool IsOneOf(this NodeChangeType changeType, params NodeChangeType[] paramsArray)
        {
            // Linear scan of the arguments; with none it returns false.
            return paramsArray.Contains(changeType);
        }
    }

}
