/*
 * Maintains the list of theme color sets shown in the themes side bar. The list combines built-in
 * sets read from an XML resource, sets built from the built-in themes, and custom sets saved as
 * JSON in the theme settings. The list feeds a grouped ListCollectionView. Assigning
 * CurrentThemeColorSet marks a set current, copies it into the editable CustomThemeColorSet,
 * applies it unless shouldApplyColorSet is cleared, and drops any leftover unselected temporary
 * entry. Commands save, delete, reset and apply the edited colors, and selectedOption picks the
 * apply scope. Notifications about SavedThemeColorSets are merged by diffing the stored list
 * against colorSets; Dispose ends that subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Prism.Commands;
using Prism.Mvvm;
using QuareFen;
using QuareFen.Localization.Resources;
using MiraLor.ViewModels;
using OfficeSuite.Settings;
using MiraLor.Serialization;
using QuareFen.Serialization;
using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Utils;
using InputDialog = MiraLor.Controls.InputDialog;

namespace MiraLor.Controls.SideBars.ThemesSideBar
{
    internal class ColorSetViewModel :BindableBase, IDisposable
    {
        /// <summary>
        /// Cap on saved sets: once 100 IsSavedSet entries are in colorSets, SaveColorSet shows a
        /// message and saves nothing.
        /// </summary>
        private const int MaxNumberCustomColorSets = 100;

        /// <summary>
        /// Name given to unsaved Temporary entries made by ApplyColors and by deleting the current
        /// set; RemoveCustomColorsColorSet finds leftovers by this name.
        /// </summary>
        private readonly string customColorSetName = SharedStrings.ThemeColorsCustomColorSetItem;

        private readonly string customColorsGroupName = SharedStrings.ThemeColorsCustomColorSet;

        private readonly string buildInColorsGroupName = SharedStrings.ThemeColorsBuiltInColorSet;

        private readonly string currentColorSetGroupName = SharedStrings.ThemeColorsCurrentColorSet;

        private readonly IApplicationSettingsRepository applicationSettingsRepository;

        /// <summary>
        /// Seed list built in the constructor: XML sets first, then built-in theme sets, then saved
        /// sets; colorSets is created from it once.
        /// </summary>
        private List<ColorSetBase> themeColorSets;

        /// <summary>
        /// When false, choosing a current set updates the state and the edit copy but skips
        /// ApplyColorSet; callers clear it around programmatic selection and set it back to true.
        /// </summary>
        private bool shouldApplyColorSet;

        public event EventHandler ColorSetChanged;

        private IEqualityComparer<ColorSetBase> colorSetEqualityComparer;

        private bool _disposed;
        private ICommand applyColorSetToDocumentCommand;
        private ObservableCollection<ColorSetBase> colorSets;
        /// <summary>
        /// Scope used by ApplyColorSet; the ApplyTo methods change it only for one ApplyColors
        /// call, and Default sends the set to applyColorSetToDocumentCommand.
        /// </summary>
        private ApplySetOption selectedOption;

        /// <summary>
        /// Order matters here: built-in sets must exist before saved ones are appended, the
        /// settings field must be assigned before LoadColorSetFromSettings reads it, and commands
        /// must exist before loading.
        /// </summary>
        public ColorSetViewModel(ICommand applyColorSetCommand, IEnumerable<ThemeInfoViewModelBase> buildInThemes, IColorOptions optionsImplementer, IApplicationSettingsRepository applicationSettingsRepository)
        {
            this.applyColorSetToDocumentCommand = applyColorSetCommand;
            this.shouldApplyColorSet = true;
            this.selectedOption = ApplySetOption.Default;


            this.colorSetEqualityComparer = new ColorSetComparer();
            // Uses the parameter rather than the field, which is only assigned a few lines later;
            // the current SynchronizationContext is passed along with the handler.
            this.themeSettingsPropertiesChangedSubscription = applicationSettingsRepository.SubscribeForNotifications<IThemeSettings>(
                ThemeSettings_PropertiesChanged, System.Threading.SynchronizationContext.Current);

            this.InitializeBuildInColorSets(buildInThemes);
            this.optionsImplementer =  optionsImplementer;
            this.applicationSettingsRepository = applicationSettingsRepository;
            // ConvertToThemeColorSets reads DeleteColorSetCommand, so without this call before
            // loading, saved sets would get a null delete command.
            InitCommands();

            LoadColorSetFromSettings();

            colorSets = new ObservableCollection<ColorSetBase>(themeColorSets);
            // The default view of colorSets is what the list binds to; it is refreshed whenever
            // IsCurrent flags change so items are re-evaluated.
            View = CollectionViewSource.GetDefaultView(colorSets) as ListCollectionView;
            View.GroupDescriptions.Add(CreateColorSetsGroupDescription());
        }

        public ListCollectionView View { get; set; }

        public ICommand ResetColorsCommand { get { return _resetColorsCommand; } }

        public ICommand DeleteColorSetCommand { get { return _deleteColorSetCommand; } }

        public ICommand ApplyColorsCommand { get { return _applyColorsCommand; } }

        public ICommand ApplyColorsToAllCommand { get { return _applyColorsToAllCommand; } }

        public ICommand ApplyColorsToMatchingCommand { get { return _applyColorsToMatchingCommand; } }

        public ICommand ApplyColorsToSlectedCommand { get { return _applyColorsToSlectedCommand; } }

        public ICommand SaveColorSetCommand { get { return _saveColorSetCommand; } }

        public IColorOptions ColorOptionsImplementer { get { return optionsImplementer; } }

        private ColorSetBase _currentThemeColorSet;

        public ColorSetBase CurrentThemeColorSet
        {
            get
            {
                return _currentThemeColorSet;
            }
            set
            {
                // Assigning the same instance is a no-op: nothing is reapplied and no event fires.
                if (value == _currentThemeColorSet) return;

                if (_currentThemeColorSet != null)
                {
                    _currentThemeColorSet.IsCurrent = false;
                }

                SetProperty(ref _currentThemeColorSet, value);

                if (value == null)
                {
                    View.Refresh();
                }
                else
                {
                    _currentThemeColorSet.IsCurrent = true;
                    View.Refresh();
                    // Replaces the edit copy with a fresh copy of the chosen set and clears
                    // ApplyCustomSet, so ApplyColorsEnabled returns false until the copy is
                    // changed.
                    SetCustomColorSet(_currentThemeColorSet);

                    if (shouldApplyColorSet)
                    {
                        ApplyColorSet(_currentThemeColorSet);
                    }

                    // Runs after the new set is flagged current, so a temporary set that was just
                    // selected survives. Example: ApplyColors with colors A adds temp A and
                    // selects it. ApplyColors with colors B then adds temp B and selects it, and
                    // temp A, no longer current, is removed here.
                    RemoveCustomColorsColorSet();
                }

                OnColorSetChanged();
                RaisePropertyChanged(nameof(HasSelection));
            }
        }

        public bool HasSelection
        {
            get
            {
                return CurrentThemeColorSet != null;
            }
        }

        /// <summary>
        /// Returns null when there is no edit copy. Setting it replaces the copy's colors and marks
        /// them pending for ApplyColorsCommand.
        /// </summary>
        public List<Color> CustomColorSet
        {
            get
            {
                return CustomThemeColorSet?.Colors;
            }

            set
            {
                CustomThemeColorSet.SetColors(value);
                RaisePropertyChanged(nameof(CustomColorSet));
                ApplyCustomSet = true;
            }
        }

        private ColorSet _customThemeColorSet;

        /// <summary>
        /// Every assignment raises CustomColorSet and marks the set pending; SetCustomColorSet
        /// clears the flag right after copying a freshly selected set.
        /// </summary>
        public ColorSet CustomThemeColorSet
        {
            get
            {
                return _customThemeColorSet;
            }
            set
            {
                SetProperty(ref _customThemeColorSet, value);
                RaisePropertyChanged(nameof(CustomColorSet));
                ApplyCustomSet = true;
            }
        }

        private bool _applyCustomSet;

        /// <summary>
        /// True after the edit copy or its colors are replaced; false after a set is selected or
        /// ApplyColors runs. Gates ApplyColorsCommand through ApplyColorsEnabled.
        /// </summary>
        public bool ApplyCustomSet
        {   
            get
            {
                return _applyCustomSet;
            }
            set
            {
                SetProperty(ref _applyCustomSet, value);
            }
        }

        /// <summary>
        /// Selects the entry matching these colors and name, adding a Custom one if none exists,
        /// without pushing it through ApplyColorSet; the flag is restored to true afterwards.
        /// </summary>
        public void InitializeColorSet(List<Color> colors, string nameTheme)
        {
            shouldApplyColorSet = false;
            SetThemeColorSet(colors, nameTheme);
            shouldApplyColorSet = true;
        }

        private void ThemeSettings_PropertiesChanged(IEnumerable<string> propertiesChanged)
        {
            // Only changes to the saved-set setting matter, and only when the counts differ.
            // Example: 3 stored entries and 3 saved entries in colorSets means no refresh.
            if (propertiesChanged.Any(p => p.Equals(nameof(IThemeSettings.SavedThemeColorSets))))
            {
                if (ShouldRefresh())
                {
                    RefreshCustomColorSets();
                }
            }
        }

        private bool ShouldRefresh()
        {
            return GetThemeColorSetsPaths().Count() != colorSets.Where(s => s.IsSavedSet).Count();
        }

        private void SetCustomColorSet(ColorSetBase currentThemeColorSet)
        {
            // The copy is a new object with no saved flag and no delete command, so editing it
            // leaves the listed entry untouched.
            ColorSet tempCustomColorSet = InitializeColorSet(
                currentThemeColorSet.Colors,
                currentThemeColorSet.Type,
                currentThemeColorSet.ThemeSetName,
                currentThemeColorSet.LocalizationName,
                false,
                null);

            CustomThemeColorSet = tempCustomColorSet;
            ApplyCustomSet = false;
        }

        /// <summary>
        /// Temporary and edit copies pass false and null; saved sets pass true and a delete command
        /// so the list can offer deletion.
        /// </summary>
        private ColorSet InitializeColorSet(List<Color> colors, SetType type, string nameTheme, string localizationName, bool isSavedSet, ICommand deleteCommand)
        {
            var newColorSet = new ColorSet(type)
            {
                ThemeSetName = nameTheme,
                LocalizationName = localizationName,
            };

            newColorSet.SetColors(colors);

            newColorSet.IsSavedSet = isSavedSet;
            newColorSet.DeleteThemeColorSetCommand = deleteCommand;

            return newColorSet;
        }

        /// <summary>
        /// The setter returns early when the matching set is already current, so the second call is
        /// what resets the edit copy in that case, discarding edits.
        /// </summary>
        private void SetThemeColorSet(List<Color> colors, string nameTheme)
        {
            SetCurrentColorSet(colors, nameTheme);
            SetCustomColorSet(CurrentThemeColorSet);
        }

        /// <summary>
        /// Inserts at the top and selects only when no entry has both this name and the same color
        /// sequence; if one exists, nothing changes and nothing is applied.
        /// </summary>
        private void AddColorSet(List<Color> colors, string name, SetType setType)
        {
            if (colorSets == null)
            {
                return;
            }

            // Both must match: the same name with different colors yields a second entry with that
            // name.
            var colorSetByNameAndColors = colorSets.FirstOrDefault(s => s.ThemeSetName == name && s.Colors.SequenceEqual(colors));
            if (colorSetByNameAndColors == null)
            {
                var newColorSet = InitializeColorSet(colors, setType, name, name, false, null);
                colorSets.Insert(0, newColorSet);
                CurrentThemeColorSet = colorSets[0];
            }
        }

        private void SetCurrentColorSet(List<Color> colors, string name)
        {
            if (colorSets == null)
            {
                return;
            }

            var colorSetByNameAndColors = colorSets.FirstOrDefault(s => s.ThemeSetName == name && s.Colors.SequenceEqual(colors));
            if (colorSetByNameAndColors != null)
            {
                CurrentThemeColorSet = colorSetByNameAndColors;
                return;
            }

            // No match was found above, so AddColorSet always inserts here, with type Custom.
            AddColorSet(colors, name, SetType.Custom);

        }

        /// <summary>
        /// The settings are updated first. A current set is matched by name; its colors are added
        /// as a temporary set, which is selected and applied if no identical temporary entry exists
        /// yet, and then the old entry is removed.
        /// </summary>
        private void DeleteColorSetCmd(ColorSetBase colSet)
        {
            RemoveColorSetFromSettings(colSet);

            if (CurrentThemeColorSet?.ThemeSetName == colSet.ThemeSetName)
            {
                AddColorSet(colSet.Colors, customColorSetName, SetType.Temporary);
                colorSets.Remove(colSet);
                return;
            }

            colorSets.Remove(colSet);
        }

        /// <summary>
        /// Read-modify-write inside ReadWriteAtomic: the whole stored list is read, extended by one
        /// entry and written back as JSON. IsSavedSet is set on the passed object, which
        /// SaveColorSet gives as the edit copy.
        /// </summary>
        private void StoreColorSetToSettings(ColorSet themeColorSet)
        {
            if (themeColorSet != null)
            {
                applicationSettingsRepository.ReadWriteAtomic((IThemeSettings settings) =>
                {
                    var colorSetsSettingsPaths = GetThemeColorSetsPaths(settings);

                    if (colorSetsSettingsPaths != null)
                    {
                        colorSetsSettingsPaths.Add(new ThemeColorSetSettings2(themeColorSet));
                    }
                    else
                    {
                        // Only reached if deserialization returns null; a missing or empty setting
                        // already yields an empty list.
                        colorSetsSettingsPaths = new List<ThemeColorSetSettings2>
                        {
                            new ThemeColorSetSettings2(themeColorSet)
                        };
                    }

                    settings.SavedThemeColorSets = ObjectSerializer.SerializeToJson(colorSetsSettingsPaths, JsonSourceGenerationContext.Default.ListThemeColorSetSettings2);

                    themeColorSet.IsSavedSet = true;
                });
            }
        }

        /// <summary>
        /// Names act as keys: only the first stored entry with the deleted set's name is removed,
        /// and the list is rewritten even if nothing matched.
        /// </summary>
        private void RemoveColorSetFromSettings(ColorSetBase themeColorSet)
        {
            if (themeColorSet != null)
            {
                applicationSettingsRepository.ReadWriteAtomic((IThemeSettings settings) =>
                {
                    var colorSetsSettingsPaths = GetThemeColorSetsPaths(settings);

                    if (colorSetsSettingsPaths != null)
                    {
                        colorSetsSettingsPaths.Remove(colorSetsSettingsPaths.Where(e => e.ThemeSetName == themeColorSet.ThemeSetName).FirstOrDefault());
                    }

                    settings.SavedThemeColorSets = ObjectSerializer.SerializeToJson(colorSetsSettingsPaths, JsonSourceGenerationContext.Default.ListThemeColorSetSettings2);
                });
            }
        }

        /// <summary>
        /// Saved sets are appended after the built-in ones in the seed list.
        /// </summary>
        private void LoadColorSetFromSettings()
        {
            var colorSetsSettingsPaths = GetThemeColorSetsPaths();

            var customThemeColorSets = ConvertToThemeColorSets(colorSetsSettingsPaths);

            themeColorSets.AddRange(customThemeColorSets);
        }

        /// <summary>
        /// Each stored entry becomes a saved Custom set whose display name equals its name. Colors
        /// are stored as ints and cast to uint for ColorFromInt. Inserting at index 0 reverses
        /// stored order: stored [A, B, C] yields [C, B, A].
        /// </summary>
        private List<ColorSet> ConvertToThemeColorSets(List<ThemeColorSetSettings2> colorSetsSettingsPaths)
        {
            var colorSets = new List<ColorSet>();

            if (colorSetsSettingsPaths != null && colorSetsSettingsPaths.Count() != 0)
            {
                foreach (var item in colorSetsSettingsPaths)
                {
                    var newColorSet = new ColorSet(SetType.Custom)
                    {
                        ThemeSetName = item.ThemeSetName,
                        LocalizationName = item.ThemeSetName,
                        IsSavedSet = true,
                        DeleteThemeColorSetCommand = this.DeleteColorSetCommand
                    };

                    foreach (int color in item.Colors)
                    {
                        newColorSet.Colors.Add(ColorConverterHelper.ColorFromInt((uint)color));
                    }

                    colorSets.Insert(0, newColorSet);
                }
            }

            return colorSets;
        }

        /// <summary>
        /// Handles at most one deletion and one addition per call, because each Except result is
        /// cut to its first element. The deletion runs first, so a deleted current set is replaced
        /// before any insertion.
        /// </summary>
        private void RefreshCustomColorSets()
        {
            var colorSetsSettingsPaths = GetThemeColorSetsPaths();

            var customColorSets = ConvertToThemeColorSets(colorSetsSettingsPaths);

            var oldCustomColorSets = colorSets.Where(e => e.IsSavedSet).ToList();

            // Example: saved entries [A, B] in colorSets and stored [B, C] give deleted A and
            // added C.
            var deleted = oldCustomColorSets.Except(customColorSets, colorSetEqualityComparer).FirstOrDefault();

            HandleDeleted(deleted);

            var added = customColorSets.Except(oldCustomColorSets, colorSetEqualityComparer).FirstOrDefault();

            HandleAdded(added);

        }

        private void HandleAdded(ColorSetBase addedCustomSet)
        {
            if (addedCustomSet != null)
            {
                // The added set comes from ConvertToThemeColorSets, so it already has IsSavedSet
                // and the delete command.
                this.colorSets.Insert(0, addedCustomSet);
            }
        }

        private void HandleDeleted(ColorSetBase deletedCustomSet)
        {
            if (deletedCustomSet != null)
            {
                // A deleted current set, matched by name, keeps its colors as a Temporary entry
                // that is selected without reapplying, then the saved entry is removed.
                if (deletedCustomSet.ThemeSetName == CurrentThemeColorSet?.ThemeSetName)
                {
                    shouldApplyColorSet = false;
                    AddColorSet(CurrentThemeColorSet.Colors, customColorSetName, SetType.Temporary);
                    shouldApplyColorSet = true;
                }
                this.colorSets.Remove(deletedCustomSet);
            }
        }

        private List<ThemeColorSetSettings2> GetThemeColorSetsPaths()
        {
            var themeSettings = applicationSettingsRepository.Read<IThemeSettings>();

            return GetThemeColorSetsPaths(themeSettings);
        }

        /// <summary>
        /// A null settings object or an empty string gives an empty list; otherwise the JSON is
        /// parsed with the source-generated context.
        /// </summary>
        private List<ThemeColorSetSettings2> GetThemeColorSetsPaths(IThemeSettings themeSettings)
        {
            var settingsColorSets = themeSettings?.SavedThemeColorSets;

            var colorSetsSettingsPaths =
                string.IsNullOrEmpty(settingsColorSets)
                ? new List<ThemeColorSetSettings2>()
                : ObjectSerializer.DeserializeFromJson(settingsColorSets, JsonSourceGenerationContext.Default.ListThemeColorSetSettings2);

            return colorSetsSettingsPaths;
        }

        private List<ColorSet> GetBuildInColorSetsFromXml()
        {
            // The XML file is resolved relative to the executable's directory and read with the
            // "en" argument.
            var doc = ThemeColorSetsReader.LoadColorSetXML(Path.Combine(Path.GetDirectoryName(ApplicationUtils.GetExePath()),
                "Resources\\ThemeColorSets.XML"), "en");

            return doc.ToList();
        }

        private List<ColorSetBase> GetBuildInThemesColorSets(IEnumerable<ThemeInfoViewModelBase> buildInThemes)
        {
            var buildInThemesColorSets = new List<ColorSetBase>();

            foreach (var theme in buildInThemes)
            {
                buildInThemesColorSets.Add(new BuildInThemeColorSet(theme, SetType.BuildIn));
            }

            return buildInThemesColorSets;
        }

        private void InitializeBuildInColorSets(IEnumerable<ThemeInfoViewModelBase> buildInThemes)
        {
            // The null guard keeps the built-in sets from being added twice if this is called
            // again.
            if (themeColorSets == null)
            {
                themeColorSets = new List<ColorSetBase>();

                themeColorSets.AddRange(GetBuildInColorSetsFromXml());
                themeColorSets.AddRange(GetBuildInThemesColorSets(buildInThemes));
            }
        }

        private Prism.Commands.DelegateCommand _resetColorsCommand;
        private DelegateCommand<ColorSetBase> _deleteColorSetCommand;
        private DelegateCommand _applyColorsCommand;
        private DelegateCommand<ColorSetBase> _applyColorsToAllCommand;
        private DelegateCommand<ColorSetBase> _applyColorsToMatchingCommand;
        private DelegateCommand<ColorSetBase> _applyColorsToSlectedCommand;
        private Prism.Commands.DelegateCommand _saveColorSetCommand;
        private IColorOptions optionsImplementer;
        private IDisposable themeSettingsPropertiesChangedSubscription;

        private void InitCommands()
        {
            this._resetColorsCommand = new Prism.Commands.DelegateCommand(ResetColors);
            this._deleteColorSetCommand = new DelegateCommand<ColorSetBase>(DeleteColorSet);

            // The lambdas ignore their argument; availability comes from ApplyColorsEnabled.
            this._applyColorsCommand = new DelegateCommand
                (colorSet => this.ApplyColors(), colorSet => this.ApplyColorsEnabled());
            this._saveColorSetCommand = new Prism.Commands.DelegateCommand(SaveColorSet);
            this._applyColorsToAllCommand = new DelegateCommand<ColorSetBase>(ApplyToAll);
            this._applyColorsToMatchingCommand = new DelegateCommand<ColorSetBase>(ApplyToMatching);
            this._applyColorsToSlectedCommand = new DelegateCommand<ColorSetBase>(ApplyToSelected);
        }

        /// <summary>
        /// With a set argument, that set is applied to all directly. With null, the edited colors
        /// go through ApplyColors with selectedOption set to All, so the selection it triggers
        /// applies with this scope; Default is restored afterwards.
        /// </summary>
        private void ApplyToAll(ColorSetBase colorSet)
        {
            if (colorSet != null)
            {
                this.optionsImplementer.ApplyColorSchemeToAll(colorSet);
            }
            else
            {
                this.selectedOption = ApplySetOption.All;
                ApplyColors();
                this.selectedOption = ApplySetOption.Default;
            }
        }

        /// <summary>
        /// Same pattern as ApplyToAll, using the Matching scope.
        /// </summary>
        private void ApplyToMatching(ColorSetBase colorSet)
        {
            if (colorSet != null)
            {           
                this.optionsImplementer.ApplyColorSchemeToMatching(colorSet);
            }
            else
            {
                this.selectedOption = ApplySetOption.Matching;
                ApplyColors();
                this.selectedOption = ApplySetOption.Default;
            }
        }

        /// <summary>
        /// Same pattern as ApplyToAll, using the Selected scope.
        /// </summary>
        private void ApplyToSelected(ColorSetBase colorSet)
        {
            if (colorSet != null)
            {
                this.optionsImplementer.ApplyColorSchemeToSelected(colorSet);
            }
            else
            {
                this.selectedOption = ApplySetOption.Selected;
                ApplyColors();
                this.selectedOption = ApplySetOption.Default;
            }
        }

        private void SaveColorSet()
        {
            // ColorSetChanged is raised only if a set was actually saved, not on cancel or when
            // the limit is reached.
            if (SaveColorSet(DeleteColorSetCommand))
            {
                OnColorSetChanged();
            }
        }

        private bool SaveColorSet(ICommand deleteThemeColorSetCommand)
        {
            // Taken names come only from saved and built-in sets; temporary and unsaved custom
            // entries do not block a name.
            var existingNames = colorSets.Where(e => e.IsSavedSet || e.Type == SetType.BuildIn).Select(e => e.ThemeSetName).ToList();

            if (colorSets.Where(s => s.IsSavedSet).Count() >= MaxNumberCustomColorSets)
            {
                GaldeTix.Show(SharedStrings.MaxNumberColorSetsReached, EldaNix.ApplicationName, GaldeTixButton.OK, GaldeTixImage.Asterisk, null);
                return false;
            }

            InputDialog dialog = new InputDialog();
            var nameGenerator = new NameGenerator();
            dialog.UserInput = nameGenerator.GetNextAvailableName(existingNames, SharedStrings.ThemeColorsSaveColorSetName);
            dialog.Title = SharedStrings.ThemeColorsSaveColorSetDialogTitle;
            dialog.InputLabel = SharedStrings.ThemeColorsSaveColorSetTitle;

            if (dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.UserInput))
            {
                string newColorSetName = dialog.UserInput;

                // If the typed name is taken, for example "Blue", the format "Blue {0}" goes to
                // GetNextAvailableName to produce a free variant.
                if (nameGenerator.NameExists(existingNames, dialog.UserInput))
                {
                    newColorSetName = nameGenerator.GetNextAvailableName(
                        existingNames,
                        dialog.UserInput + " {0}");
                }

                CustomThemeColorSet.ThemeSetName = newColorSetName;

                var newColorSet = InitializeColorSet(
                    CustomThemeColorSet.Colors,
                    SetType.Custom,
                    CustomThemeColorSet.ThemeSetName,
                    CustomThemeColorSet.ThemeSetName,
                    true,
                    deleteThemeColorSetCommand);

                colorSets.Insert(0, newColorSet);
                // Selecting the new entry applies it and replaces CustomThemeColorSet with a copy
                // carrying the chosen name and colors.
                CurrentThemeColorSet = colorSets[0];
                // Stores that replacement copy, which also gets IsSavedSet = true.
                StoreColorSetToSettings(CustomThemeColorSet);
                return true;
            }

            return false;
        }

        private void ApplyColorSet(ColorSetBase themeSet)
        {
            switch (selectedOption)
            {
                case ApplySetOption.All:
                    this.optionsImplementer.ApplyColorSchemeToAll(themeSet);
                    break;
                case ApplySetOption.Matching:
                    this.optionsImplementer.ApplyColorSchemeToMatching(themeSet);
                    break;
                case ApplySetOption.Selected:
                    this.optionsImplementer.ApplyColorSchemeToSelected(themeSet);
                    break;
                // Default sends the set to the document command passed to the constructor.
                default:
                    applyColorSetToDocumentCommand.Execute(themeSet);
                    break;
            }
        }

        private bool ApplyColorsEnabled()
        {
            // Enabled only when the document command can run and edits are pending.
            return this.applyColorSetToDocumentCommand.CanExecute(null)
                && ApplyCustomSet;
        }

        /// <summary>
        /// Renames the edit copy to the temporary name and adds a Temporary set with its colors,
        /// which selection then applies. If an identical temporary entry exists, nothing is
        /// selected or applied; only the pending flag clears.
        /// </summary>
        private void ApplyColors()
        {
            CustomThemeColorSet.ThemeSetName = customColorSetName;
            AddColorSet(CustomThemeColorSet.Colors, customColorSetName, SetType.Temporary);
            ApplyCustomSet = false;
        }

        private void ResetColors()
        {
            // Reselects the current set by its colors and name and recopies it into the edit copy,
            // discarding unapplied edits.
            SetThemeColorSet(CurrentThemeColorSet.Colors, CurrentThemeColorSet.ThemeSetName);
            OnColorSetChanged();
        }

        private void OnColorSetChanged()
        {
            // Raised with null event args.
            ColorSetChanged?.Invoke(this, null);
        }

        private void DeleteColorSet(ColorSetBase colorSet)
        {
            // A null argument does nothing and raises no event.
            if (colorSet != null)
            {
                DeleteColorSetCmd(colorSet);
                OnColorSetChanged();
            }
        }

        private void RemoveCustomColorsColorSet()
        {
            // Removes only the first unsaved entry with the temporary name that is not current;
            // the current temporary set stays.
            var customColorSet = colorSets.FirstOrDefault(s => s.ThemeSetName == customColorSetName && !s.IsSavedSet && !s.IsCurrent);
            if (customColorSet != null)
            {
                colorSets.Remove(customColorSet);
            }
        }

        private GroupDescription CreateColorSetsGroupDescription()
        {
            // GroupNames pre-declares the groups in the order current, custom, built-in.
            return new SetGroupDescription(
                buildInColorsGroupName,
                customColorsGroupName,
                currentColorSetGroupName)
            {
                GroupNames =
                {
                    currentColorSetGroupName,
                    customColorsGroupName,
                    buildInColorsGroupName
                }
            };
        }

        private void Dispose(bool disposing)
        {
            // Repeat calls return early.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Ends the settings subscription, so ThemeSettings_PropertiesChanged is no longer
                // registered.
                themeSettingsPropertiesChangedSubscription?.Dispose();
            }

            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
