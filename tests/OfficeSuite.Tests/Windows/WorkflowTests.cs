using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Tests.QuareFen;
using QuareFen.Core.Contracts;
using QuareFen.Windows;
using Xunit;

namespace OfficeSuite.Tests.Windows
{
    public class WorkflowTests
    {
        private sealed class Step : IStartupStep
        {
            private readonly Func<IWorkflowContext, Task> run;

            public Step(string name, Func<IWorkflowContext, Task> run)
            {
                Name = name;
                this.run = run;
            }

            public string Name { get; }

            public Task ExecuteAsync(IWorkflowContext context, CancellationToken cancellationToken) => run(context);
        }

        [Fact]
        public async Task StartupStepsRunInOrderAndHandOnValuesThroughTheContext()
        {
            var order = new List<string>();
            var steps = new List<Func<IStartupStep>>
            {
                () => new Step("first", c => { order.Add("first"); c.Set("answer", 42); return Task.CompletedTask; }),
                () => new Step("second", c => { order.Add("second"); Assert.True(c.TryGet("ANSWER", out int answer)); Assert.Equal(42, answer); return Task.CompletedTask; }),
            };
            var pipeline = new StartupPipeline("startup", steps, new RecordingLogger());

            await pipeline.RunAsync(new WorkflowContext(), CancellationToken.None);

            Assert.Equal(new[] { "first", "second" }, order);
        }

        [Fact]
        public async Task AFailingStepStopsTheRunAndLaterFactoriesNeverRun()
        {
            bool laterBuilt = false;
            var steps = new List<Func<IStartupStep>>
            {
                () => new Step("fails", c => throw new InvalidOperationException("broken")),
                () => { laterBuilt = true; return new Step("later", c => Task.CompletedTask); },
            };
            var pipeline = new StartupPipeline("startup", steps, new RecordingLogger());

            await Assert.ThrowsAsync<InvalidOperationException>(() => pipeline.RunAsync(new WorkflowContext(), CancellationToken.None));
            Assert.False(laterBuilt);
        }

        [Fact]
        public async Task CancellationHaltsBeforeTheNextStep()
        {
            using var cancellation = new CancellationTokenSource();
            bool secondRan = false;
            var steps = new List<Func<IStartupStep>>
            {
                () => new Step("cancels", c => { cancellation.Cancel(); return Task.CompletedTask; }),
                () => new Step("second", c => { secondRan = true; return Task.CompletedTask; }),
            };
            var logger = new RecordingLogger();

            await Assert.ThrowsAsync<OperationCanceledException>(() => new StartupPipeline("startup", steps, logger).RunAsync(new WorkflowContext(), cancellation.Token));

            Assert.False(secondRan);
            Assert.Contains(logger.Entries, e => e.Message.Contains("was cancelled"));
        }

        [Fact]
        public void ContextRejectsABlankKeyAndAValueOfAnotherType()
        {
            var context = new WorkflowContext();
            context.Set("count", 3);

            Assert.False(context.TryGet("count", out string _));
            Assert.Throws<ArgumentNullException>(() => context.Set(" ", 1));
        }
    }
}
