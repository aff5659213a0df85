using System;
using System.Collections.Generic;
using System.Text.Json;
using OfficeSuite.TagManager.GarnoVia;
using OfficeSuite.TagManager.GarnoVia.Serialization;
using OfficeSuite.TagManager.GarnoVia.Types;
using Xunit;

namespace OfficeSuite.Tests.TagManager
{
    public class AppConfigurationTests
    {
        /// <summary>
        /// Collects what the rules report, as the program's monitoring sink would.
        /// </summary>
        private sealed class Sink : ITagManagerMonitoring, ITagManagerLogger
        {
            public List<string> Warnings { get; } = new List<string>();
            public void SendWarning(string message) => Warnings.Add(message);
            public void SendError(string message, Exception ex) => Warnings.Add(message);
            public void LogDebug(string message) { }
            public void LogInfo(string message) { }
            public void LogInfo(string message, Exception exception) { }
            public void LogError(string message, Exception exception) { }
        }

        // "viewMode" is on for A/B group B only; "onboarding" reads "viewMode" through its name;
        // "loopA" and "loopB" name each other.
        private const string Rules = "{\"containerVersionId\":42,\"trigger\":[{\"triggerId\":1,\"filter\":[{\"type\":\"equals\",\"parameter\":[" +
            "{\"key\":\"arg0\",\"value\":\"{{abGroup}}\"},{\"key\":\"arg1\",\"value\":\"B\"}]}]}],\"variable\":[" +
            "{\"name\":\"viewMode\",\"type\":\"c\",\"parameter\":[{\"key\":\"value\",\"value\":\"on\"}],\"enablingTriggerId\":[1]}," +
            "{\"name\":\"onboarding\",\"type\":\"v\",\"parameter\":[{\"key\":\"name\",\"value\":\"viewMode\"}]}," +
            "{\"name\":\"loopA\",\"type\":\"v\",\"parameter\":[{\"key\":\"name\",\"value\":\"loopB\"}]}," +
            "{\"name\":\"loopB\",\"type\":\"v\",\"parameter\":[{\"key\":\"name\",\"value\":\"loopA\"}]}]}";

        private static AppConfiguration Configuration(Sink sink, string abGroup)
        {
            var configuration = new AppConfiguration(sink, sink);
            configuration.LoadFrom(JsonSerializer.Deserialize<TagManagerConfigJson>(Rules));
            configuration.SetDataLayerVariables(new[] { new KeyValuePair<string, string>("abGroup", abGroup) });
            return configuration;
        }

        [Theory]
        [InlineData("B", "on")]
        [InlineData("A", "")]
        public void AVariableAnswersWhenTheUsersABGroupPassesItsTrigger(string abGroup, string expected)
        {
            var configuration = Configuration(new Sink(), abGroup);

            Assert.Equal(expected, configuration.ReadVar("viewMode"));
            Assert.Equal(expected, configuration.ReadVar("onboarding"));
            Assert.Equal(42, configuration.ContainerVersionId);
        }

        [Fact]
        public void TheABGroupWrittenOnceIsKeptUntilItIsWrittenAgain()
        {
            var configuration = Configuration(new Sink(), "B");
            configuration.SetDataLayerVariables(new[] { new KeyValuePair<string, string>("country", "BG") });

            Assert.Equal("B", configuration.ReadVar("abGroup"));
            Assert.Equal("on", configuration.ReadVar("viewMode"));

            configuration.SetDataLayerVariables(new[] { new KeyValuePair<string, string>("abGroup", "A") });
            Assert.Equal("", configuration.ReadVar("viewMode"));
        }

        [Fact]
        public void ACycleReadsEmptyAndIsReportedOnce()
        {
            var sink = new Sink();
            var configuration = Configuration(sink, "B");

            Assert.Equal("", configuration.ReadVar("loopA"));
            Assert.Equal("", configuration.ReadVar("loopA"));

            Assert.Equal(new[] { "cycle through loopA, loopB. Container version: 42" }, sink.Warnings);
        }
    }
}
