/*
 * Registration step that lets the caller add command handler mappings to a fresh registrator,
 * builds a map provider from them and hands it to the builder's Resolve, returning the next step.
 */
using System;
using OfficeSuite.Organizer.Core.Sync.Data;

namespace OfficeSuite.Organizer.Core.DependencyInjection
{
  public static class SyncRegistrationExtensions
  {
    public static ServiceCollectionExtensions.IConditionalRegistrationWhenBuilder<ICommandHandlerMapProvider, TEnum> AddCommands<TEnum>(
      this ServiceCollectionExtensions.IConditionalRegistrationResolveBuilder<ICommandHandlerMapProvider, TEnum> builder,
      Action<ICommandHandlerMapRegistrator> registerMappings) where TEnum : Enum
    {
      var registrator = new CommandHandlerMapRegistrator();
      registerMappings(registrator);

      var mapProvider = registrator.BuildProvider();

      return builder.Resolve(mapProvider);
    }
  }
}
