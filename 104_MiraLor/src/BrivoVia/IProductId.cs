/*
 * Contract for anything that exposes a product identifier as a string Id.
 */
namespace MiraLor.BrivoVia
{
    public interface IProductId
    {
        string Id { get; }
    }
}
