using System.Threading;
using TextEditing;
using Xunit;

namespace OfficeSuite.Tests.DocumentControls
{
    public class ShapeEditorChangeLockTests
    {
        [Fact]
        public void AShapeChangeWaitsUntilTheOneInProgressIsReleased()
        {
            ShapeEditorChangeLock.Acquire();
            // A thread of its own: a task could be run inline by the waiting thread, which holds the lock.
            using var done = new ManualResetEventSlim();
            var other = new Thread(() => { ShapeEditorChangeLock.Acquire(); ShapeEditorChangeLock.Release(); done.Set(); });
            other.Start();
            Assert.False(done.Wait(200));
            ShapeEditorChangeLock.Release();
            Assert.True(done.Wait(5000));
        }
    }
}
