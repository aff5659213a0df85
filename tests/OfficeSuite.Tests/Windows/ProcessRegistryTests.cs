using System;
using System.Diagnostics;
using System.Linq;
using QuareFen.Diagnostics;
using QuareFen.Windows.Diagnostics;
using QuareFen.Windows.Threading;
using Xunit;

namespace OfficeSuite.Tests.Windows
{
    public class ProcessRegistryTests
    {
        [Fact]
        public void TheFactoryRegistersThisProcessWithItsTypeAndFlags()
        {
            var identification = new ProcessIdentification(ProcessType.Mail, "test-" + Guid.NewGuid().ToString("N"));
            var registry = (ProcessRegistry)new ProcessRegistryFactory().CreateProcessRegistry(identification);
            using (registry)
            {
                ProcessRegistration current = registry.CurrentProcessRegistration;
                Assert.Equal(Process.GetCurrentProcess().Id, current.Pid);
                Assert.Equal((int)ProcessType.Mail, current.Type);

                registry.SetCurrentProcessFlags(0b101);
                registry.ClearCurrentProcessFlags(0b001);

                ProcessRegistration listed = Assert.Single(registry.GetProcesses());
                Assert.Equal(current, listed);
                Assert.Equal(0b100UL, listed.Flags);
            }
        }

        [Fact]
        public void TwoRegistrationsOfOneFamilyGetDistinctIdsAndSeeEachOther()
        {
            string name = "process-registry2-test-" + Guid.NewGuid().ToString("N");
            using var first = new ProcessRegistry(name, 1, 4);
            using var second = new ProcessRegistry(name, 2, 4);

            Assert.NotEqual(first.CurrentProcessRegistration.Id, second.CurrentProcessRegistration.Id);
            Assert.Equal(new[] { 1, 2 }, first.GetProcesses().Select(p => p.Type).OrderBy(t => t));
        }

        [Fact]
        public void AnEmptyFamilyNameIsRejected()
        {
            Assert.Throws<ArgumentException>(() => new ProcessRegistryFactory().CreateProcessRegistry(new ProcessIdentification(ProcessType.Mail, " ")));
        }
    }
}
