/*
 * Exposes the spreadsheet's user preferences as typed properties backed by a shared application
 * settings repository. Most properties are kept in the repository as JSON strings. Each getter
 * calls Read(), deserializes the stored string with the matching source-generated type info from
 * SheetsJsonSourceGenerationContext, and returns null when nothing is stored. Each setter
 * serializes the value (or passes null) and hands Write() a lambda that assigns the string field,
 * while DocumentTheme and IsFormulaBoxExpanded are stored as plain values. The constructor
 * subscribes to repository change notifications, and a reported DocumentTheme change raises
 * DocumentThemeChanged and refreshes sheet resources and global control theme handlers on the WPF
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using ExcelLibInterop;

using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Serialization;
using QuareFen.Wpf.Themes;

using OfficeSuite.Settings;

using Spreadsheet.EventSources;
using Spreadsheet.Serialization;
using Spreadsheet.Settings;
using Spreadsheet.Utils;

namespace Spreadsheet.Services
{
    /// <summary>
    /// Keeps no cached values, so every get reads the repository again. Repeated reads of one
    /// JSON-backed property return separately deserialized objects. Editing a returned object
    /// changes nothing stored until it is assigned back through that property's setter.
    /// </summary>
    class ExcelSettingsService : IExcelSettingsService
    {
        /// <summary>
        /// The only store behind every property below, and the source of the change notifications
        /// that lead to DocumentThemeChanged.
        /// </summary>
        private readonly IApplicationSettingsRepository applicationSettingsRepository;

        public ExcelSettingsService(IApplicationSettingsRepository applicationSettingsRepository)
        {
            this.applicationSettingsRepository = applicationSettingsRepository;
            // Passes SynchronizationContext.Current as captured at construction time, so the
            // context handed over depends on the thread that creates the service. On a thread
            // without a context, Current is null and null is passed.
            applicationSettingsRepository.SubscribeForNotifications(OnDocumentThemeSettingsChanged, System.Threading.SynchronizationContext.Current);
        }

        /// <summary>
        /// Receives the names of changed settings properties. A batch containing the DocumentTheme
        /// name triggers the refresh once, however many other names it holds. Batches without it
        /// are ignored.
        /// </summary>
        private void OnDocumentThemeSettingsChanged(IEnumerable<string> propertiesChanged)
        {
            if (propertiesChanged.Any(p => p == nameof(IApplicationSettings.DocumentTheme)))
            {
                // BeginInvoke queues the work on the application's dispatcher at Normal priority
                // and returns at once. The notifications below therefore run later on the UI
                // thread, after this callback has returned.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () =>
                {
                    // Notifies in a fixed order: first this service's DocumentThemeChanged
                    // subscribers, then SheetsResources, then GlobalControlEvents with a null
                    // sender.
                    DocumentThemeChanged?.Invoke(this, EventArgs.Empty);
                    SheetsResources.OnThemeChanged();
                    GlobalControlEvents.OnThemeChanged(null, EventArgs.Empty);
                });
            }
        }

        public MarginSettings LastUserMargins
        {
            get
            {
                // Stays null when the stored string is null or empty, which is how an unset or
                // cleared setting reads back.
                MarginSettings returnValue = null;

                string valueJson = applicationSettingsRepository.Read().LastUserMargins;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    // Uses the source-generated type info for MarginSettings, so the type must
                    // stay registered in SheetsJsonSourceGenerationContext for this to serialize and
                    // deserialize.
                    returnValue = ObjectSerializer.DeserializeFromJson<MarginSettings>(valueJson, SheetsJsonSourceGenerationContext.Default.MarginSettings);
                }
                return returnValue;
            }
            set
            {
                // A null value is stored as a null string instead of being serialized, so
                // assigning null clears the setting. Example: set null → valueJson null → stored
                // null → the next get sees IsNullOrEmpty true and returns null.
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.MarginSettings);
                // The lambda passed to Write assigns only the LastUserMargins field of the
                // settings object.
                applicationSettingsRepository.Write(settings => settings.LastUserMargins = valueJson);
            }
        }

        /// <summary>
        /// Same JSON round trip as LastUserMargins, using the LastUserPrintScaling string field and
        /// the PrintScaleSettings type info.
        /// </summary>
        public PrintScaleSettings LastUserPrintScaling
        {
            get
            {
                PrintScaleSettings returnValue = null;

                string valueJson = applicationSettingsRepository.Read().LastUserPrintScaling;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    returnValue = ObjectSerializer.DeserializeFromJson<PrintScaleSettings>(valueJson, SheetsJsonSourceGenerationContext.Default.PrintScaleSettings);
                }
                return returnValue;
            }
            set
            {
                // Getter and setter use the same PrintScaleSettings type info, so a value written
                // here is read back through the same contract.
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.PrintScaleSettings);
                applicationSettingsRepository.Write(settings => settings.LastUserPrintScaling = valueJson);
            }
        }

        /// <summary>
        /// JSON-backed through the LastUserPageSettings field with PageSettings type info; null
        /// when nothing is stored.
        /// </summary>
        public PageSettings LastUserPageSettings
        {
            get
            {
                PageSettings returnValue = null;

                string valueJson = applicationSettingsRepository.Read().LastUserPageSettings;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    returnValue = ObjectSerializer.DeserializeFromJson<PageSettings>(valueJson, SheetsJsonSourceGenerationContext.Default.PageSettings);
                }
                return returnValue;
            }
            set
            {
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.PageSettings);
                applicationSettingsRepository.Write(settings => settings.LastUserPageSettings = valueJson);
            }
        }

        /// <summary>
        /// Reads and writes the KeyEnterDirection field as EnterKeyDirectionSetting JSON. An absent
        /// value yields null, leaving any default to the caller.
        /// </summary>
        public EnterKeyDirectionSetting KeyEnterDirection
        {
            get
            {
                EnterKeyDirectionSetting returnValue = null;

                string valueJson = applicationSettingsRepository.Read().KeyEnterDirection;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    returnValue = ObjectSerializer.DeserializeFromJson<EnterKeyDirectionSetting>(valueJson, SheetsJsonSourceGenerationContext.Default.EnterKeyDirectionSetting);
                }
                return returnValue;
            }
            set
            {
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.EnterKeyDirectionSetting);
                applicationSettingsRepository.Write(settings => settings.KeyEnterDirection = valueJson);
            }
        }

        /// <summary>
        /// Stored as CanInsertPasteCellsSetting JSON in the repository field named
        /// InsertPasteSettings.
        /// </summary>
        public CanInsertPasteCellsSetting InsertPasteSettings
        {
            get
            {
                CanInsertPasteCellsSetting returnValue = null;

                string valueJson = applicationSettingsRepository.Read().InsertPasteSettings;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    returnValue = ObjectSerializer.DeserializeFromJson<CanInsertPasteCellsSetting>(valueJson, SheetsJsonSourceGenerationContext.Default.CanInsertPasteCellsSetting);
                }
                return returnValue;
            }
            set
            {
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.CanInsertPasteCellsSetting);
                applicationSettingsRepository.Write(settings => settings.InsertPasteSettings = valueJson);
            }
        }

        /// <summary>
        /// AutoCompleteSettings JSON in the AutoComplete field; an empty stored string reads the
        /// same as null.
        /// </summary>
        public AutoCompleteSettings AutoComplete
        {
            get
            {
                AutoCompleteSettings returnValue = null;

                string valueJson = applicationSettingsRepository.Read().AutoComplete;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    returnValue = ObjectSerializer.DeserializeFromJson<AutoCompleteSettings>(valueJson, SheetsJsonSourceGenerationContext.Default.AutoCompleteSettings);
                }
                return returnValue;
            }
            set
            {
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.AutoCompleteSettings);
                applicationSettingsRepository.Write(settings => settings.AutoComplete = valueJson);
            }
        }

        /// <summary>
        /// UseLocalizedFunctionsSettings JSON in the UseLocalizedFunctions field; assigning null
        /// clears it.
        /// </summary>
        public UseLocalizedFunctionsSettings UseLocalizedFunctions
        {
            get
            {
                UseLocalizedFunctionsSettings returnValue = null;

                string valueJson = applicationSettingsRepository.Read().UseLocalizedFunctions;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    returnValue = ObjectSerializer.DeserializeFromJson<UseLocalizedFunctionsSettings>(valueJson, SheetsJsonSourceGenerationContext.Default.UseLocalizedFunctionsSettings);
                }
                return returnValue;
            }
            set
            {
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.UseLocalizedFunctionsSettings);
                applicationSettingsRepository.Write(settings => settings.UseLocalizedFunctions = valueJson);
            }
        }

        /// <summary>
        /// Raised only from OnDocumentThemeSettingsChanged on the dispatcher, with this service as
        /// sender and EventArgs.Empty. The DocumentTheme setter itself raises nothing.
        /// </summary>
        public event EventHandler<EventArgs> DocumentThemeChanged;

        /// <summary>
        /// Stored as an ApplicationTheme value rather than JSON, so no serialization or null-string
        /// handling applies.
        /// </summary>
        public ApplicationTheme DocumentTheme
        {
            get => applicationSettingsRepository.Read().DocumentTheme;
            set => applicationSettingsRepository.Write(settings => settings.DocumentTheme = value);
        }

        /// <summary>
        /// ShowLocalizationSettingsBanderolSettings JSON in the field of the same name as the
        /// property.
        /// </summary>
        public ShowLocalizationSettingsBanderolSettings ShowLocalizationSettingsBanderol
        {
            get
            {
                ShowLocalizationSettingsBanderolSettings returnValue = null;

                string valueJson = applicationSettingsRepository.Read().ShowLocalizationSettingsBanderol;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    returnValue = ObjectSerializer.DeserializeFromJson<ShowLocalizationSettingsBanderolSettings>(valueJson, SheetsJsonSourceGenerationContext.Default.ShowLocalizationSettingsBanderolSettings);
                }
                return returnValue;
            }
            set
            {
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.ShowLocalizationSettingsBanderolSettings);
                applicationSettingsRepository.Write(settings => settings.ShowLocalizationSettingsBanderol = valueJson);
            }
        }

        /// <summary>
        /// ShowFocusCellSettings JSON in the ShowFocusCell field; null when unset.
        /// </summary>
        public ShowFocusCellSettings ShowFocusCell
        {
            get
            {
                ShowFocusCellSettings returnValue = null;

                string valueJson = applicationSettingsRepository.Read().ShowFocusCell;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    returnValue = ObjectSerializer.DeserializeFromJson<ShowFocusCellSettings>(valueJson, SheetsJsonSourceGenerationContext.Default.ShowFocusCellSettings);
                }
                return returnValue;
            }
            set
            {
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.ShowFocusCellSettings);
                applicationSettingsRepository.Write(settings => settings.ShowFocusCell = valueJson);
            }
        }

        /// <summary>
        /// FocusCellColorSettings JSON in the FocusCellColor field. Each read deserializes a new
        /// instance.
        /// </summary>
        public FocusCellColorSettings FocusCellColor
        {
            get
            {
                FocusCellColorSettings returnValue = null;

                string valueJson = applicationSettingsRepository.Read().FocusCellColor;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    returnValue = ObjectSerializer.DeserializeFromJson<FocusCellColorSettings>(valueJson, SheetsJsonSourceGenerationContext.Default.FocusCellColorSettings);
                }
                return returnValue;
            }
            set
            {
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.FocusCellColorSettings);
                applicationSettingsRepository.Write(settings => settings.FocusCellColor = valueJson);
            }
        }

        /// <summary>
        /// FindAndReplaceSettings JSON in the FindAndReplace field. Changes to a returned instance
        /// persist only after assigning it back.
        /// </summary>
        public FindAndReplaceSettings FindAndReplace
        {
            get
            {
                FindAndReplaceSettings returnValue = null;

                string valueJson = applicationSettingsRepository.Read().FindAndReplace;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    returnValue = ObjectSerializer.DeserializeFromJson<FindAndReplaceSettings>(valueJson, SheetsJsonSourceGenerationContext.Default.FindAndReplaceSettings);
                }
                return returnValue;
            }
            set
            {
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.FindAndReplaceSettings);
                applicationSettingsRepository.Write(settings => settings.FindAndReplace = valueJson);
            }
        }

        /// <summary>
        /// ScaleContentToLocalePaperSettings JSON in the ScaleContentToLocalePaper field; null or
        /// empty storage reads as null.
        /// </summary>
        public ScaleContentToLocalePaperSettings ScaleContentToLocalePaper
        {
            get
            {
                ScaleContentToLocalePaperSettings returnValue = null;

                string valueJson = applicationSettingsRepository.Read().ScaleContentToLocalePaper;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    returnValue = ObjectSerializer.DeserializeFromJson<ScaleContentToLocalePaperSettings>(valueJson, SheetsJsonSourceGenerationContext.Default.ScaleContentToLocalePaperSettings);
                }
                return returnValue;
            }
            set
            {
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.ScaleContentToLocalePaperSettings);
                applicationSettingsRepository.Write(settings => settings.ScaleContentToLocalePaper = valueJson);
            }
        }

        /// <summary>
        /// ErrorCheckingSettings JSON in the ErrorChecking field; assigning null stores a null
        /// string.
        /// </summary>
        public ErrorCheckingSettings ErrorChecking
        {
            get
            {
                ErrorCheckingSettings returnValue = null;

                string valueJson = applicationSettingsRepository.Read().ErrorChecking;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    returnValue = ObjectSerializer.DeserializeFromJson<ErrorCheckingSettings>(valueJson, SheetsJsonSourceGenerationContext.Default.ErrorCheckingSettings);
                }
                return returnValue;
            }
            set
            {
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.ErrorCheckingSettings);
                applicationSettingsRepository.Write(settings => settings.ErrorChecking = valueJson);
            }
        }

        /// <summary>
        /// KeepDatesBetweenWorkbooksSettings JSON in the KeepDatesBetweenWorkbooks field, following
        /// the same null handling as the others.
        /// </summary>
        public KeepDatesBetweenWorkbooksSettings KeepDatesBetweenWorkbooks
        {
            get
            {
                KeepDatesBetweenWorkbooksSettings returnValue = null;

                string valueJson = applicationSettingsRepository.Read().KeepDatesBetweenWorkbooks;
                if (!string.IsNullOrEmpty(valueJson))
                {
                    returnValue = ObjectSerializer.DeserializeFromJson<KeepDatesBetweenWorkbooksSettings>(valueJson, SheetsJsonSourceGenerationContext.Default.KeepDatesBetweenWorkbooksSettings);
                }
                return returnValue;
            }
            set
            {
                string valueJson = value == null ? null : ObjectSerializer.SerializeToJson(value, SheetsJsonSourceGenerationContext.Default.KeepDatesBetweenWorkbooksSettings);
                applicationSettingsRepository.Write(settings => settings.KeepDatesBetweenWorkbooks = valueJson);
            }
        }

        /// <summary>
        /// Plain bool passed straight through, so unlike the JSON-backed properties it has no null
        /// state.
        /// </summary>
        public bool IsFormulaBoxExpanded 
        {
            get => applicationSettingsRepository.Read().IsFormulaBoxExpanded;
            set => applicationSettingsRepository.Write(settings => settings.IsFormulaBoxExpanded = value);
        }
    }
}
