using System;
using System.Linq;
using CommonServiceLocator;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.OAuth2;
using OfficeSuite.Tests.Helpers;
using Unity;
using Xunit;

namespace OfficeSuite.Tests.DependencyInjection
{
    /// <summary>
    /// The container that the programs make with ServiceScope.CreateApplicationScope, on Unity.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class ServiceScopeTests
    {
        public interface IClock { }

        public sealed class Clock : IClock, IDisposable
        {
            public bool Disposed { get; private set; }

            public void Dispose() => Disposed = true;
        }

        public sealed class Agenda
        {
            public Agenda(IClock clock, string title) => (Clock, Title) = (clock, title);

            public IClock Clock { get; }

            public string Title { get; }
        }

        [Fact]
        public void ProgramsRegistrations_AreResolvedFromTheContainerAndTheServiceLocator()
        {
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<ILogger>(new TestLogger());
            scope.Services.AddSingleton<IOAuthRedirectUrlProvider, OAuthRedirectUrlProvider>();
            scope.Services.AddOAuth2Services();

            using var container = scope.BuildContainer();
            var service = container.ServiceProvider.GetService<IOAuthService>();

            Assert.IsType<OAuthService>(service);
            Assert.Same(service, ServiceLocator.Current.GetInstance<IOAuthService>());
            Assert.Contains(scope.Services, d => d.ServiceType == typeof(IOAuthService) && d.Lifetime == RegistrationLifetime.Singleton);
        }

        [Fact]
        public void Lifetimes_SingletonIsShared_TransientIsNew_HierarchicalIsOnePerScope()
        {
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<IClock, Clock>().AddTransient<Agenda>(sp => new Agenda(sp.GetService<IClock>(), "day")).AddHierarchical<Clock>();
            var root = scope.BuildServiceProvider();
            var child = scope.CreateChildScope<Agenda>(_ => { });

            Assert.Same(root.GetService<IClock>(), child.GetService<IClock>());
            Assert.NotSame(root.GetService<Agenda>(), root.GetService<Agenda>());
            Assert.Same(child.GetService<Clock>(), child.GetService<Clock>());
            Assert.NotSame(root.GetService<Clock>(), child.GetService<Clock>());
        }

        [Fact]
        public void ChildScope_SeesItsParentsRegistrationsWithItsOwnAndTearsDownItsOwnObjects()
        {
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddHierarchical<IClock, Clock>().AddTransient<Agenda>(sp => new Agenda(sp.GetService<IClock>(), sp.GetService<string>()));
            var root = scope.BuildServiceProvider();
            IServiceScope<Agenda> registered = null;
            var child = scope.CreateChildScope<Agenda>(childScope =>
            {
                registered = childScope;
                childScope.Services.AddSingleton<string>(sp => "child");
            });

            // The parent's factory runs with the provider of the scope that resolves it.
            Assert.Equal("child", child.GetService<Agenda>().Title);
            Assert.Throws<ResolutionFailedException>(() => root.GetService<Agenda>());
            Assert.Same(root, registered.ParentProvider);

            var childClock = (Clock)child.GetService<IClock>();
            child.Teardown();
            Assert.True(childClock.Disposed);
            Assert.False(((Clock)root.GetService<IClock>()).Disposed);
        }

        [Fact]
        public void Overrides_ReplaceADependencyOrAParameterForOneResolveOnly()
        {
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<IClock, Clock>().AddSingleton<string>(sp => "registered");
            var provider = scope.BuildServiceProvider();
            var clock = new Clock();

            var overridden = provider.GetService<Agenda>(DependencyOverride.With<IClock>(clock), ConstructorParameterOverride.With("title", "overridden"));

            Assert.Equal((clock, "overridden"), (overridden.Clock, overridden.Title));
            Assert.Equal("registered", provider.GetService<Agenda>().Title);
        }

        [Fact]
        public void KeyedRegistrations_AreResolvedByKeyAndAllTogether()
        {
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<IClock, Clock>("first").AddSingleton<IClock, Clock>("second").AddSingleton<IClock, Clock>();
            var provider = scope.BuildServiceProvider();

            Assert.Same(provider.GetService<IClock>("first"), provider.GetAllServices<IClock>().First());
            Assert.Equal(2, provider.GetAllServices<IClock>().Count());
        }

        [Fact]
        public void MissingRegistration_OfAnInterfaceFailsToResolve()
        {
            var provider = ServiceScope.CreateApplicationScope().BuildServiceProvider();

            Assert.Throws<ResolutionFailedException>(() => provider.GetService<IClock>());
        }
    }
}
