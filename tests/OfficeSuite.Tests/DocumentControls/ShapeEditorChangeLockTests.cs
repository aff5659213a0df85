using System.Threading;
using System.Threading.Tasks;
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
            var other = Task.Run(() => { ShapeEditorChangeLock.Acquire(); ShapeEditorChangeLock.Release(); });
            Assert.False(other.Wait(200));
            ShapeEditorChangeLock.Release();
            Assert.True(other.Wait(5000));
        }
    }
}
