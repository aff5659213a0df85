/*
 * Resolves a T from a new child container and disposes that container along with the wrapper.
 */
using Unity;

namespace OfficeSuite.Infrastructure.Unity
{
    public class Owned<T> : System.IDisposable
    {
        public T Value { get; private set; }

        private readonly IUnityContainer childContainer;

        public Owned(IUnityContainer unityContainer)
        {
            // Each wrapper gets its own child container.
            childContainer = unityContainer.CreateChildContainer();

            Value = childContainer.Resolve<T>();
        }

        public void Dispose() => childContainer.Dispose();
    }
}
