/*
 * Produces IXpsDocumentWriter instances through Create.
 */
namespace MiraLor.Printing
{
    public interface IXpsDocumentWriterFactory
    {
        IXpsDocumentWriter Create();
    }
}
