namespace QuareFen.Reactive
{
    /// <summary>
    /// Disposables of System.Reactive under the suite's namespace.
    /// </summary>
    public static class Disposable
    {
        /// <summary>A disposable that does nothing.</summary>
        public static System.IDisposable Empty => System.Reactive.Disposables.Disposable.Empty;
    }
}
