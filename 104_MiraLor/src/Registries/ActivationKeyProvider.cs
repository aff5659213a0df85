/*
 * Supplies an activation key by delegating each lookup to one QuarefenRegistries instance created
 * in the constructor and reused afterwards.
 */
using QuareFen.BrivoVia;
using MiraLor.Utils;

namespace MiraLor.Registries
{
    public class ActivationKeyProvider : IActivationKeyProvider
    {
        private QuarefenRegistries registries;

        public ActivationKeyProvider()
        {
            registries = new QuarefenRegistries();
        }

        public bool TryGetActivationKey(out string activationKey)
        {
            return registries.TryGetActivationKey(out activationKey);
        }
    }
}
