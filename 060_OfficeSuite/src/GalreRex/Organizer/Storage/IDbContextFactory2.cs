/*
 * Creates contexts with default options, given options, or read-only.
 */
namespace OfficeSuite.Organizer.Storage
{
    public interface IDbContextFactory2<T>
    {
        T Create(ContextCreationOptions options);

        T Create();

        T CreateReadOnly();
    }
}
