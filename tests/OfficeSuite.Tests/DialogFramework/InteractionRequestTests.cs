using System.Threading.Tasks;
using QuareFen.Wpf.InteractionRequest;
using Xunit;

namespace OfficeSuite.Tests.DialogFramework
{
    public class InteractionRequestTests
    {
        [Fact]
        public async Task RaiseAsync_ReturnsWhatTheViewAnswers_AndDefaultWithNoView()
        {
            var request = new InteractionRequest<Notification, string>();
            Assert.Null(await request.RaiseAsync(new Notification("t", "c")));

            object shown = null;
            request.Raised += (sender, args) => { shown = args.Context; args.Callback("yes"); };
            var notification = new Notification("Title", "Text");

            Assert.Equal("yes", await request.RaiseAsync(notification));
            Assert.Same(notification, shown);
        }
    }
}
