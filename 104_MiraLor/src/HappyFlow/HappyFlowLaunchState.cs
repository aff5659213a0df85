namespace MiraLor.HappyFlow
{
    /// <summary>
    /// Plain launch state: "was a launch act already counted this process?"
    /// </summary>
    internal static class HappyFlowLaunchState
    {
        /// <summary>
        /// True once a launch act was counted in this process.
        /// </summary>
        internal static bool WasCountedThisProcess { get; private set; }

        /// <summary>
        /// One-way flag: nothing resets it, so it stays true until the process ends, and it is not
        /// synchronized across threads.
        /// </summary>
        internal static void MarkCounted()
        {
            WasCountedThisProcess = true;
        }
    }
}
