/*
 * Registers the handler map container as a singleton through a factory that adds the built-in
 * DELETE mapping before running the caller's registrations.
 */
using System;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Protocols.Http;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Communication.Delete;

public static partial class RegistrationExtensions
{
    public static IServiceCollection AddHttpProtocolServices(this IServiceCollection services,
        Action<IHttpHandlerResponseMapContainer> registerMappings)
    {
        return services.AddSingleton<IHttpHandlerResponseMapContainer>(_ =>
        {
            var container = new HttpHandlerResponseMapContainer();
            // Registered first, so this mapping wins over any later BlankResponse mapping from the
            // callback.
            container.Register<DeleteHttpRequest, DeleteRequestHandler, BlankResponse>();
            registerMappings.Invoke(container);

            return container;
        });
    }
}
