namespace QuareFen.LocalStorage
{
    /// <summary>
    /// Keeps track whether the full in-memory state is in sync with the physically stored data.
    /// <para>If a modification has occurred during the pre-fetching of the data then that pre-fetched data is invalid but not scrapped.
    ///     If the pre-fetched data was not used in a reasonable time then we do a new pre-fetch because it is easier (also, most of the time it was the last modification)</para>
    /// </summary>
    internal class MemoryStateValidity
    {
        private object syncRoot = new();

        /// <summary>
        /// The counter starts at 1 while lastValidIndex starts at 0, so the state is invalid until
        /// the first TryMakeValid succeeds.
        /// </summary>
        private long currentIndex = 1;
        private long lastValidIndex;

        public void Invalidate()
        {
            lock (syncRoot)
                currentIndex++;
        }

        /// <summary>
        /// Succeeds only if no Invalidate ran since the checkpoint was taken from IsValid;
        /// otherwise the pre-fetched data is stale and the caller must fetch again.
        /// </summary>
        public bool TryMakeValid(long validityCheckpoint)
        {
            lock (syncRoot)
            {
                if (validityCheckpoint == currentIndex)
                {
                    lastValidIndex = currentIndex;
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// The returned checkpoint is meant to be passed to TryMakeValid after a pre-fetch
        /// finishes.
        /// </summary>
        public bool IsValid(out long validityCheckpoint)
        {
            lock (syncRoot)
            {
                validityCheckpoint = currentIndex;
                return lastValidIndex == currentIndex;
            }
        }
    }
}
