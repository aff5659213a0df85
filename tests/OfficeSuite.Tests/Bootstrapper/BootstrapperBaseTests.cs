using System;
using System.Collections.Generic;
using System.Threading;
using OfficeSuite.Bootstrapper;
using Xunit;

namespace OfficeSuite.Tests.Bootstrapper
{
    public class BootstrapperBaseTests
    {
        private sealed class Recorder : BootstrapperBase
        {
            public bool AnotherInstance;
            public nint Handle;
            public Func<bool> BeforeRun = () => false;
            public readonly List<string> Calls = new List<string>();

            protected override string ProcessMutexName => "OfficeSuite_Test_ProcessMutex";

            protected override bool IsAnotherProcessInstanceRunning(string str, out nint mutexHandle)
            {
                Calls.Add("check " + str);
                mutexHandle = Handle;
                return AnotherInstance;
            }

            protected override void CloseMutex(nint mutexHandle) => Calls.Add("close " + mutexHandle);

            protected override void RunApp() => Calls.Add("run");

            protected override int ShowSplashScreen()
            {
                Calls.Add("splash");
                return 0;
            }

            protected override int HideSplashScreen()
            {
                Calls.Add("hide");
                return 0;
            }

            protected override bool OnBeforeApplicationRun(bool isAnotherProcessInstanceRunning)
            {
                Calls.Add("before " + isAnotherProcessInstanceRunning);
                return BeforeRun();
            }

            public void LoadingCompleted() => OnLoadingCompleted();
        }

        [Fact]
        public void SecondInstanceShowsNoSplashAndClosesItsMutex()
        {
            var bootstrapper = new Recorder { AnotherInstance = true, Handle = 42 };

            bootstrapper.Run();

            Assert.Equal(new[] { "check OfficeSuite_Test_ProcessMutex", "before True", "close 42" }, bootstrapper.Calls);
        }

        [Fact]
        public void FirstInstanceShowsTheSplashAndHasNoMutexToClose()
        {
            var bootstrapper = new Recorder();

            bootstrapper.Run();

            Assert.Equal(new[] { "check OfficeSuite_Test_ProcessMutex", "splash", "before False" }, bootstrapper.Calls);
        }

        [Fact]
        public void MutexIsClosedWhenStartupThrows()
        {
            var bootstrapper = new Recorder { Handle = 7, BeforeRun = () => throw new InvalidOperationException("start failed") };

            Assert.Throws<InvalidOperationException>(() => bootstrapper.Run());
            Assert.Equal("close 7", bootstrapper.Calls[bootstrapper.Calls.Count - 1]);
        }

        [Fact]
        public void LoadingCompletedHidesTheSplashOnlyOnTheThreadThatRan()
        {
            var bootstrapper = new Recorder();
            bootstrapper.Run();

            Exception error = null;
            var otherThread = new Thread(() => error = Record.Exception(() => bootstrapper.LoadingCompleted()));
            otherThread.Start();
            otherThread.Join();
            Assert.IsType<InvalidOperationException>(error);
            Assert.DoesNotContain("hide", bootstrapper.Calls);

            bootstrapper.LoadingCompleted();
            Assert.Contains("hide", bootstrapper.Calls);
        }
    }
}
