/*
 * LINQ to DB DataConnection that runs on a connection borrowed through a release handle and gives
 * that handle up when it closes.
 */
namespace GalreRex.Organizer.Storage.Pooling
{
    using LinqToDB.Configuration;
    using LinqToDB.Data;
    using LinqToDB.DataProvider;
    using LinqToDB.Mapping;
    using GalreRex.Storage.Interfaces;

    public class PooledDataConnection : DataConnection
    {
        private readonly IConnectionReleaseHandle connectionReleaseHandle;

        /// <summary>
        /// Passing false to UseConnection stops LINQ to DB from disposing the borrowed connection.
        /// Lifetime belongs to the release handle.
        /// </summary>
        public PooledDataConnection(IDataProvider dataProvider
            , IConnectionReleaseHandle connectionReleaseHandle
            , MappingSchema mappingSchema)
            : base(new LinqToDbConnectionOptionsBuilder()
                .UseConnection(dataProvider, connectionReleaseHandle.Connection, false)
                .UseMappingSchema(mappingSchema)
                .Build())
        {
            this.connectionReleaseHandle = connectionReleaseHandle;
        }

        public override void Close()
        {
            // The finally block releases the handle even when base.Close throws, so a failed close
            // still returns the connection.
            try
            {
                base.Close();
            }
            finally
            {
                connectionReleaseHandle.Dispose();
            }
        }
    }
}
