/*
 * Pairs command types with handler types. The registrator collects pairs through chained Map
 * calls, rejecting duplicate command types and abstract handlers. BuildProvider then snapshots the
 * pairs into a provider that looks up a handler type by exact command type.
 */
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Core.Sync.Data
{
    public class CommandHandlerMap
    {
        public CommandHandlerMap(Type commandType, Type handlerType)
        {
            CommandType = commandType;
            HandlerType = handlerType;
        }

        public Type CommandType { get; }
        public Type HandlerType { get; }

        /// <summary>
        /// Lets a map be split with tuple syntax, for example var (command, handler) = map.
        /// </summary>
        public void Deconstruct(out Type commandType, out Type handlerType)
        {
            commandType = CommandType;
            handlerType = HandlerType;
        }
    }

    internal class CommandHandlerMapProvider : ICommandHandlerMapProvider, IEnumerable<CommandHandlerMap>
    {
        private readonly IReadOnlyList<CommandHandlerMap> handlerResponseMap;

        public CommandHandlerMapProvider(IEnumerable<CommandHandlerMap> mappings)
        {
            // Copies the mappings, so a later Map call on the registrator does not change a
            // provider that was already built.
            handlerResponseMap = new List<CommandHandlerMap>(mappings);
        }

        public IEnumerator<CommandHandlerMap> GetEnumerator()
        {
            return  handlerResponseMap.GetEnumerator(); 
        }

        public Type GetHandlerForCommand(Type commandType)
        {
            // Matches on exact type, so a command type derived from a mapped type finds nothing. A
            // missing mapping returns null.
            return handlerResponseMap.FirstOrDefault(r => r.CommandType == commandType)?.HandlerType;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class CommandHandlerMapRegistrator : ICommandHandlerMapRegistrator
    {
        readonly List<CommandHandlerMap> handlerResponseMap = new();

        public ICommandHandlerMapRegistrator Map<TCommand, TCommandHandler>()
            where TCommand : ICommandBase
            where TCommandHandler : ICommandHandlerBase<TCommand>
        {
            var commandType = typeof(TCommand);
            var handlerType = typeof(TCommandHandler);

            // A command may have only one handler, so mapping the same command type twice throws
            // on the second call.
            if (handlerResponseMap.Any(c => c.CommandType == commandType))
            {
                throw new InvalidOperationException($"There's already a commandhandler registered for the command {typeof(TCommand)}");
            }

            // IsAbstract is also true for interfaces, so both are rejected here because neither
            // can be instantiated.
            if (handlerType.IsAbstract)
            {
                throw new InvalidOperationException($"The command handler {typeof(TCommandHandler)} is an interface or an abstract class");
            }
            
            CommandHandlerMap map = new (typeof(TCommand), typeof(TCommandHandler));
            handlerResponseMap.Add(map);

            // Returning the registrator lets calls chain, for example Map<A, AHandler>().Map<B,
            // BHandler>().
            return this;
        }

        public ICommandHandlerMapProvider BuildProvider()
        {
            return new CommandHandlerMapProvider(handlerResponseMap);
        }
    }
}
