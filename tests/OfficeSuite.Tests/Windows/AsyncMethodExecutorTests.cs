using System;
using System.Threading.Tasks;
using QuareFen.Windows.Packages;
using Xunit;

namespace OfficeSuite.Tests.Windows
{
    public class AsyncMethodExecutorTests
    {
        [Fact]
        public async Task AMethodThatEndsInTimeGivesItsResult()
        {
            Assert.Equal(42, await AsyncMethodExecutor.ExecuteWithTimeoutAsync(() => Task.FromResult(42), TimeSpan.FromSeconds(5), default));
        }

        [Fact]
        public async Task ASlowMethodTimesOutAndAFailingOneThrowsItsOwnError()
        {
            var slow = new TaskCompletionSource<int>();
            await Assert.ThrowsAsync<TimeoutException>(() =>
                AsyncMethodExecutor.ExecuteWithTimeoutAsync(() => slow.Task, TimeSpan.FromMilliseconds(50), default));

            await Assert.ThrowsAsync<InvalidOperationException>(() => AsyncMethodExecutor.ExecuteWithTimeoutAsync<int>(
                async () => { await Task.Yield(); throw new InvalidOperationException("update refused"); }, TimeSpan.FromSeconds(5), default));
        }
    }
}
