using System;
using System.Windows.Input;
using System.Windows.Threading;
using OfficeSuite.Framework.Wpf;

namespace QuareFen.Wpf.Utils
{
    /// <summary>
    /// Shows the wait cursor on the given dispatcher's thread through the nestable
    /// <see cref="StackedCursorOverride"/>; the scope may be begun and ended from any thread.
    /// </summary>
    public sealed class WaitCursor : IWaitCursor
    {
        private readonly Dispatcher dispatcher;

        public WaitCursor(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        }

        public IDisposable Begin()
        {
            var cursor = dispatcher.Invoke(() => new StackedCursorOverride(Cursors.Wait));
            return new Scope(dispatcher, cursor);
        }

        private sealed class Scope : IDisposable
        {
            private readonly Dispatcher dispatcher;
            private StackedCursorOverride cursor;

            public Scope(Dispatcher dispatcher, StackedCursorOverride cursor)
            {
                this.dispatcher = dispatcher;
                this.cursor = cursor;
            }

            public void Dispose()
            {
                var ending = cursor;
                cursor = null;
                if (ending is not null)
                {
                    dispatcher.Invoke(ending.Dispose);
                }
            }
        }
    }
}
