/*
 * Provides two factories for print writers. One wraps WPF's XpsDocumentWriter for a fixed print
 * queue, and the other builds the native-component writer with a logger. Each Create call returns
 * a new writer.
 */
using QuareFen.Core.Contracts.Interfaces;
using System.Printing;

namespace MiraLor.Printing;

public class MicrosoftXpsDocumentWriterFactory : IXpsDocumentWriterFactory
{
    private readonly PrintQueue printQueue;

    public MicrosoftXpsDocumentWriterFactory(PrintQueue printQueue)
    {
        this.printQueue = printQueue;
    }

    public IXpsDocumentWriter Create()
    {
        // Each call builds a new WPF writer for the same stored queue.
        return new MicrosoftXpsDocumentWriter(
            System.Printing.PrintQueue.CreateXpsDocumentWriter(this.printQueue));
    }
}

public class MsXpsDocumentWriterFactory : IXpsDocumentWriterFactory
{
    private readonly ILogger logger;

    public MsXpsDocumentWriterFactory(ILogger logger)
    {
        this.logger = logger;
    }

    public IXpsDocumentWriter Create()
    {
        return new MsXpsDocumentWriter(this.logger);
    }
}
