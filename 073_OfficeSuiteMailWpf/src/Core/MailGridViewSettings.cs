/*
 * Saves the mail grid's column layout as a JSON string in application settings. The getter parses
 * the stored text on first read and caches the result. The setter replaces the cache and writes
 * the new JSON straight away.
 */
namespace OfficeSuite.Mail.Wpf.Core;

using Newtonsoft.Json;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf;

using System;
using System.Collections.Generic;

public class MailGridViewSettings : IGridViewSettings
{
    private readonly ILogger logger;
    private readonly IApplicationSettingsService mailClientSettingsService;
    private IEnumerable<IGridViewColumnDefinition> columnDefinitions;

    public MailGridViewSettings( ILogger logger, IApplicationSettingsService mailClientSettingsService )
    {
        this.logger = logger;
        this.mailClientSettingsService = mailClientSettingsService;
    }

    public IEnumerable<IGridViewColumnDefinition> ColumnDefinitions
    {
        get
        {
            // The cache only sticks once parsing succeeds; an empty or unreadable setting keeps it
            // null, so the setting is re-read on every access.
            if( columnDefinitions == null )
            {
                string columnDefinitionsSerialized = mailClientSettingsService.GetValue<string>( ApplicationSettingsDefinitions
                    .GridViewColumnDefinitions );
                if( !string.IsNullOrEmpty( columnDefinitionsSerialized ) )
                {
                    try
                    {
                        // Parsed into the concrete GridViewColumnDefinition, because Json.NET
                        // cannot create the interface type.
                        columnDefinitions = JsonConvert.DeserializeObject<IEnumerable<GridViewColumnDefinition>>( columnDefinitionsSerialized );
                    }
                    catch( Exception ex )
                    {
                        // Unparseable JSON is logged and the getter returns null instead of
                        // throwing.
                        logger.LogError( ex );
                    }
                }
            }

            return columnDefinitions;
        }
        set
        {
            // Caches the value first so that later reads skip parsing; a null value is stored as
            // the JSON text "null".
            columnDefinitions = value;
            string serializedValue = JsonConvert.SerializeObject( value );
            mailClientSettingsService.SetValue( ApplicationSettingsDefinitions.GridViewColumnDefinitions, serializedValue );
        }
    }
}
