/*
 * Wraps a child of the given Unity container and registers the supplied Account in that child, so
 * types resolved through this scope's Container get that account while the parent container stays
 * unchanged. Dispose releases only the child container.
 */
using Microsoft.Practices.Unity;
using GalreRex.Infrastructure.Unity;
using GalreRex.Organizer.Storage.Entities;

namespace GalreRex.Mail.Wpf.Infrastructure
{
    public class AccountContextDependencyScope : IDependencyScope
    {
        protected bool disposed = false;
        public IUnityContainer Container { get; private set; }

        public AccountContextDependencyScope(IUnityContainer container, Account account)
        {
            this.Container = container.CreateChildContainer();
            // Registered on the child only, so each account scope can hold its own Account without
            // overwriting another scope's registration.
            Container.RegisterInstance<Account>(account);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag turns a second Dispose call into a no-op instead of disposing the child
            // container twice.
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
