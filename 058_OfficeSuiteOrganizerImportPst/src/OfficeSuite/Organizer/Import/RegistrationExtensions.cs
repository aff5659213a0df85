/*
 * Registers the PST import services as transient, so every resolution creates new instances. The
 * two Func registrations are factories. A file name resolves a new PstImportService with that name
 * given as a dependency override. A PstMessage resolves a new PstMimeEntityData the same way,
 * built around that message.
 */
using MimeKit;
using XstReader;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Organizer.Import.Pst;
using OfficeSuite.Mail.Core.Mime;

namespace OfficeSuite.Organizer.Import;

public static class RegistrationExtensions
{
    public static IServiceCollection AddOrganizerImportServices(this IServiceCollection services)
    {
        services.AddTransient<PstImportService>();
        services.AddTransient<Func<string, IPstImportService>>
        (
            sp => fileName => sp.GetService<PstImportService>(DependencyOverride.With(fileName))
        );
        services.AddTransient<IImportPstContactFactory, ImportPstContactFactory>();
        services.AddTransient<IImportPstCalendarEventFactory, ImportPstCalendarEventFactory>();
        services.AddTransient<IImportPstEventDatasetFactory, ImportPstEventDatasetFactory>();
        services.AddTransient<IImportPstMimeMessageFactory, ImportPstMimeMessageFactory>();
        services.AddTransient<IImportPstMailMessageFactory, ImportPstMailMessageFactory>();
        services.AddTransient<IMessageAppointmentContentReader, MessageAppointmentContentReader>();
        services.AddTransient<Func<PstMessage, IMimeEntityData>>
        (
            provider => emailMessage => provider.GetService<PstMimeEntityData>(DependencyOverride.With(emailMessage))
        );

        return services;
    }
}
