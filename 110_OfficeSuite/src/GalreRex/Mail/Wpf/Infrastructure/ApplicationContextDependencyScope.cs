/*
 * Holds a child container created from the given Unity container, so registrations added through
 * Container stay out of the parent. Disposing the scope disposes that child once, and later calls
 * do nothing.
 */
using GalreRex.Infrastructure.Unity;
using Microsoft.Practices.Unity;

namespace GalreRex.Mail.Wpf.Infrastructure
{
    public class ApplicationContextDependencyScope : IDependencyScope
    {
        private readonly IUnityContainer container;
        protected bool disposed = false;

        public ApplicationContextDependencyScope(IUnityContainer container)
        {
            // Only the child is kept; the passed-in container is neither stored nor disposed by
            // this scope.
            this.container = container.CreateChildContainer();
        }

        public IUnityContainer Container
        {
            get
            {
                return container;
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls fall through here without touching the container again.
            if (!disposed)
            {
                if (disposing)
                {
                    Container.Dispose();
                }

                disposed = true;
            }
        }
    }
}
