using System;
using OfficeSuite.Infrastructure.Unity;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace OfficeSuite.Tests.Infrastructure
{
    public class OwnedTests
    {
        private sealed class Resource : IDisposable
        {
            public bool Disposed { get; private set; }

            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void DisposingTheOwnerReleasesItsValueButNotTheParentsObjects()
        {
            var container = new UnityContainer();
            container.RegisterType<Resource>(new HierarchicalLifetimeManager());
            var parentResource = container.Resolve<Resource>();

            var owned = new Owned<Resource>(container);
            owned.Dispose();

            Assert.NotSame(parentResource, owned.Value);
            Assert.True(owned.Value.Disposed);
            Assert.False(parentResource.Disposed);
        }
    }
}
