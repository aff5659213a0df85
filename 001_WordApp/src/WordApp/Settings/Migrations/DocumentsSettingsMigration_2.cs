/*
 * Moves four groups of legacy values from the dynamic ModuleSettings source into repository
 * settings objects: saved theme color sets and font sets become binary blobs, while ink brushes
 * and info popup states become JSON strings. Execute does nothing when ModuleSettings is null, and
 * it passes each group to RunSafelyAndLogOnFail as its own delegate. Each step reads its target
 * settings object from the repository, sets one property and writes the object back. The two theme
 * steps each do their own read and write of IThemeSettings. A null source collection stores null
 * instead of a serialized value.
 */
using QuareFen.Configuration.LocalStorageSettings;
using DocumentLibrary;
using QuareFen.Wpf.Controls.Popups.Helpers;
using MiraLor;
using MiraLor.Controls;
using MiraLor.Controls.SideBars.ThemesSideBar;
using MiraLor.Settings;
using MiraLor.Settings.Migrations;
using QuareFen.Configuration;
using QuareFen.Utility;
using MiraLor.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Serialization;

namespace WordApp.Settings.Migrations;

#pragma warning disable CS0618
internal class DocumentsSettingsMigration_2 : DynamicSettingsMigration
{
    public DocumentsSettingsMigration_2()
    {
    }

    public override void Execute(ISettingsRepository settingsRepository)
    {
        if (ModuleSettings != null)
        {
            RunSafelyAndLogOnFail(() => MigrateSavedThemeColorSetsSettings(settingsRepository));
            RunSafelyAndLogOnFail(() => MigrateSavedThemeFontsSetsSettings(settingsRepository));
            RunSafelyAndLogOnFail(() => MigrateInkBrushesSettings(settingsRepository));
            RunSafelyAndLogOnFail(() => MigrateInfoPopupSettings(settingsRepository));
        }
    }

    private void MigrateSavedThemeColorSetsSettings(ISettingsRepository settingsRepository)
    {
        IThemeSettings readOnly = settingsRepository.Read<IThemeSettings>();
        // The explicit cast needs the stored value to be a List<ThemeColorSetSettings>; a null
        // value passes through as null and leads to the null branch below.
        List<ThemeColorSetSettings> store_1_oldVersion = (List<ThemeColorSetSettings>)ModuleSettings.Themes.SavedThemeColorSets;
        readOnly.ObsoleteSavedThemeColorSets = store_1_oldVersion != null
            ? SettingsMigrationBase.SerializeToBinary(store_1_oldVersion)
            : null;
        settingsRepository.Write(readOnly);
    }

    private void MigrateSavedThemeFontsSetsSettings(ISettingsRepository settingsRepository)
    {
        IThemeSettings readOnly = settingsRepository.Read<IThemeSettings>();
        // Reads the same IThemeSettings type again rather than reusing the object from the
        // color-set step, because each step reads and writes its own object.
        List<ThemeFontSetSettings> store_1_oldVersion = (List<ThemeFontSetSettings>)ModuleSettings.Themes.SavedThemeFontsSets;
        readOnly.ObsoleteSavedThemeFontsSets = store_1_oldVersion != null
            ? SettingsMigrationBase.SerializeToBinary(store_1_oldVersion)
            : null;
        settingsRepository.Write(readOnly);
    }

    private void MigrateInkBrushesSettings(ISettingsRepository settingsRepository)
    {
        IInkSettings readOnly = settingsRepository.Read<IInkSettings>();

        // The legacy brush dictionary is keyed by brush type, with a list of brushes under each
        // key.
        Dictionary<InkBrushType, List<PersistedBrush>> source = (Dictionary<InkBrushType, List<PersistedBrush>>)ModuleSettings.Ink.AllBrushes;
        Dictionary<InkBrushType, List<PersistedInkBrush>> values = null;
        if (!source.IsNull())
        {
            // Keeps every key and rebuilds each list in order, copying only Color, Saved and Width
            // into PersistedInkBrush. For example, {Pen: [b1, b2]} becomes {Pen: [p1, p2]}, where
            // p1 holds b1's three values.
            values = source.ToDictionary(kv => kv.Key, 
                kv => kv.Value.Select(brush => new PersistedInkBrush() { Color = brush.Color, Saved = brush.Saved, Width = brush.Width }) 
                    .ToList());
        }
        // Serializes through the source-generated type info for this exact dictionary shape.
        // values is null only when the source was null.
        readOnly.Brushes = !values.IsNull() 
            ? ObjectSerializer.SerializeToJson(values, MiraLor.Serialization.JsonSourceGenerationContext.Default.DictionaryInkBrushTypeListPersistedInkBrush)
            : null;
        settingsRepository.Write(readOnly);
    }

    private void MigrateInfoPopupSettings(ISettingsRepository settingsRepository)
    {
        IInfoPopupSettings readOnly = settingsRepository.Read<IInfoPopupSettings>();
        Dictionary<string, string> dictionary = (Dictionary<string, string>)ModuleSettings.InfoPopups;
        Dictionary<string, InfoPopupState> values = null;
        // An empty source still produces an empty dictionary, which is serialized below rather
        // than stored as null.
        if (dictionary != null)
        {
            values = new Dictionary<string, InfoPopupState>();
            foreach (KeyValuePair<string, string> item in dictionary)
            {
                // Keeps an entry only if its string parses as an integer that names a defined
                // InfoPopupState member. For example, "abc" fails the parse, a number with no
                // matching member fails IsDefined, and both are dropped without notice.
                if (int.TryParse(item.Value, out var result) && Enum.IsDefined(typeof(InfoPopupState), result))
                {
                    values.Add(item.Key, (InfoPopupState)result);
                }
            }
        }
        readOnly.InfoPopups = !values.IsNull()
            ? ObjectSerializer.SerializeToJson(values, MiraLor.Serialization.JsonSourceGenerationContext.Default.DictionaryStringInfoPopupState)
            : null;
        settingsRepository.Write(readOnly);
    }
}
