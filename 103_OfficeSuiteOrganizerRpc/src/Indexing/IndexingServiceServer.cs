/*
 * Hosts the indexing service on a per-user pipe derived from the Uri constant and builds service
 * instances through the given factory. Requests and responses are both encoded as protobuf through
 * one composite serializer.
 */
using System;
using System.Collections.Generic;
using QuareFen.Ipc;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Rpc.Indexing
{
    public class IndexingServiceServer : PipeServerBase<IIndexingService>
    {
        /// <summary>
        /// Base name passed to the user pipe name provider. Any client must resolve the same value.
        /// </summary>
        public const string Uri = "OSM_IndexingService";
        public IndexingServiceServer(Func<IIndexingService> serverImplFactory, ILogger logger, IUserPipeNameProvider userPipeNameProvider)
            : base(userPipeNameProvider.GetUserPipeName(Uri), serverImplFactory, CreateMessageSerializer(), logger)
        {
            // no-op
        }
        
        /// <summary>
        /// Registers both directions: requests arrive as IndexingRequest and replies leave as
        /// IndexingResponse.
        /// </summary>
        public static IMessageSerializer CreateMessageSerializer()
        {
            return new CompositeSerializer(new Dictionary<Type, IMessageSerializer>()
            {
                { typeof(IndexingResponse),    new ProtobufMessageSerializer<IndexingResponse>(IndexingResponse.Parser) },
                { typeof(IndexingRequest), new ProtobufMessageSerializer<IndexingRequest>(IndexingRequest.Parser)}
            });
        }
    }
}
