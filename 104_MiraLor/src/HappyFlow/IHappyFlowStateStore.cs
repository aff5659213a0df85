using System;

namespace MiraLor.HappyFlow
{
    /// <summary>
    /// Transactional access to the aggregate happy-flow state.
    /// </summary>
    public interface IHappyFlowStateStore
    {
        HappyFlowState Read();

        /// <summary>
        /// Changes go through the callback so they are applied to the state as one transaction.
        /// </summary>
        void Update(Action<HappyFlowState> update);
    }
}
