using System;
using System.Threading;
using QuareFen.Windows.Threading;
using Xunit;

namespace OfficeSuite.Tests.Windows
{
    public class CrossProcessEventTests
    {
        [Fact]
        public void ATriggerSignalsEveryHandlerOfTheSameNameItselfIncluded()
        {
            string name = "event-" + Guid.NewGuid().ToString("N");
            using var sender = new CrossProcessEventHandler(name, null);
            using var listener = new CrossProcessEventHandler(name, null);
            using var heard = new ManualResetEventSlim();
            using var selfHeard = new ManualResetEventSlim();
            listener.Signaled += (s, e) => heard.Set();
            sender.Signaled += (s, e) => selfHeard.Set();

            sender.Trigger();

            Assert.True(heard.Wait(30000));
            Assert.True(selfHeard.Wait(30000));
        }

        [Fact]
        public void AHandlerOfAnotherNameIsNotSignaled()
        {
            using var sender = new CrossProcessEventHandler("event-" + Guid.NewGuid().ToString("N"), null);
            using var other = new CrossProcessEventHandler("event-" + Guid.NewGuid().ToString("N"), null);
            using var heard = new ManualResetEventSlim();
            other.Signaled += (s, e) => heard.Set();

            sender.Trigger();

            Assert.False(heard.Wait(300));
        }

        [Fact]
        public void ADisposedHandlerRefusesToTrigger()
        {
            var handler = new CrossProcessEventHandler("event-" + Guid.NewGuid().ToString("N"), null);
            handler.Dispose();

            Assert.Throws<ObjectDisposedException>(() => handler.Trigger());
        }
    }
}
