using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using QuareFen.Core;
using Xunit;

namespace OfficeSuite.Tests.QuareFen
{
    public class ServiceApplicationTests
    {
        [Fact]
        public void QuitCommandOnThePipeReachesTheHandler()
        {
            string pipeName = "officesuite-test-" + Guid.NewGuid().ToString("N");
            using var received = new ManualResetEventSlim();
            using var app = new ServiceApplication("quit-" + pipeName);

            app.ListenForQuitCommand(pipeName, () => received.Set());
            using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                client.Connect(5000);
                byte[] quit = Encoding.UTF8.GetBytes("Quit!");
                client.Write(quit, 0, quit.Length);
            }

            Assert.True(received.Wait(5000));
        }

        [Fact]
        public void SecondInstanceOfTheSameNameSeesTheFirstRunning()
        {
            string name = "instance-" + Guid.NewGuid().ToString("N");
            using var first = new ServiceApplication(name);
            using var second = new ServiceApplication("Global\\" + name);

            Assert.False(first.IsAlreadyRunning());
            Assert.True(second.IsAlreadyRunning());
        }

        [Fact]
        public void MutexHeldByOneThreadIsRefusedToAnother()
        {
            string name = "mutex-" + Guid.NewGuid().ToString("N");
            using var owner = new CrossProcessSynchronizationMutex(name);
            Assert.True(owner.CreatedNew);
            Assert.True(owner.WaitOne(0));

            bool takenElsewhere = true;
            var other = new Thread(() =>
            {
                using var contender = new CrossProcessSynchronizationMutex(name);
                takenElsewhere = contender.WaitOne(0);
            });
            other.Start();
            other.Join();

            Assert.False(takenElsewhere);
            Assert.True(owner.ReleaseMutex());
            Assert.False(owner.ReleaseMutex());
        }
    }
}
