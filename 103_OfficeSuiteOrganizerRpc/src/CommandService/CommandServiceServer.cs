/*
 * Hosts the command service on a per-user pipe. Service instances come from the supplied factory,
 * and CommandMessage is encoded with a protobuf serializer.
 */
using System;
using System.Collections.Generic;
using QuareFen.Ipc;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Rpc.CommandService
{
    public class CommandServiceServer : PipeServerBase<ICommandService>
    {
        /// <summary>
        /// Base name that the provider turns into the per-user pipe name. The client reads this
        /// same constant, so both ends resolve one name.
        /// </summary>
        public const string HostName = "OSM_CommandService";
        
        public CommandServiceServer(Func<ICommandService> serverImplFactory, ILogger logger, 
            IUserPipeNameProvider userPipeNameProvider)
            : base(userPipeNameProvider.GetUserPipeName(HostName), serverImplFactory, CreateMessageSerializer(), logger)
        {
            // no-op
        }

        /// <summary>
        /// Static so the client can build a matching serializer. CommandMessage is the only
        /// registered type.
        /// </summary>
        public static IMessageSerializer CreateMessageSerializer()
        {
            return new CompositeSerializer(new Dictionary<Type, IMessageSerializer>
            {
                { typeof(CommandMessage), new ProtobufMessageSerializer<CommandMessage>(CommandMessage.Parser) }
            });
        }
    }
}
