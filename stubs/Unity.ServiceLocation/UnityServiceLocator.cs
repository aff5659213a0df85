// Stand-in for Unity.ServiceLocation (not served here): CommonServiceLocator's ServiceLocator.Current
// answered from a Unity container.
using System;
using System.Collections.Generic;
using CommonServiceLocator;

namespace Unity.ServiceLocation
{
    public class UnityServiceLocator : ServiceLocatorImplBase
    {
        private readonly IUnityContainer container;

        public UnityServiceLocator(IUnityContainer container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key) => container.Resolve(serviceType, key);

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => container.ResolveAll(serviceType);
    }
}
