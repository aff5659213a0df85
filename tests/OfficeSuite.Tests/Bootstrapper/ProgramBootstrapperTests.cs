using System;
using System.Collections.Generic;
using Xunit;

namespace OfficeSuite.Tests.Bootstrapper
{
    /// <summary>
    /// The word processor's own Bootstrapper on its native start library's stand-in (stubs/OfficeSuite.Bootstrapper, its
    /// Linux build beside the tests): the start's mutex is real.
    /// </summary>
    public class ProgramBootstrapperTests
    {
        /// <summary>The program's Bootstrapper, stopped before its App (WPF) runs.</summary>
        private sealed class Start : global::WordApp.Bootstrapper
        {
            public readonly List<bool> Seen = new List<bool>();
            public Action WhileRunning = () => { };

            protected override bool OnBeforeApplicationRun(bool isAnotherProcessInstanceRunning)
            {
                Seen.Add(isAnotherProcessInstanceRunning);
                WhileRunning();
                return false;
            }
        }

        [Fact]
        public void ASecondStartSeesTheFirstByTheSameMutexUntilTheFirstEnds()
        {
            var second = new Start();
            var first = new Start { WhileRunning = second.Run };
            var later = new Start();

            first.Run();
            later.Run();

            Assert.Equal(new[] { false }, first.Seen);
            Assert.Equal(new[] { true }, second.Seen);
            Assert.Equal(new[] { false }, later.Seen);
        }
    }
}
