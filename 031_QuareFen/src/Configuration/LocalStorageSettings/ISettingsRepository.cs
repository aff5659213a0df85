/*
 * Contract for a settings store identified by FileName. It loads and stores ISettings objects
 * built by a supplied factory, optionally under a DataLoadingMode. The LoadAndStore variants pass
 * the loaded settings to a callback before storing, and a separate variant is atomic. Single
 * values are read and written by Key, and subscriptions return an IDisposable and report changed
 * key names to a callback, optionally on a SynchronizationContext.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using QuareFen.LocalStorage;

namespace QuareFen.Configuration.LocalStorageSettings;

public interface ISettingsRepository
{
    string FileName { get; }
    void Store<TSettings>(TSettings settings, ISettingsFactory<TSettings> settingsFactory) where TSettings : ISettings;
    TSettings Load<TSettings>(ISettingsFactory<TSettings> settingsFactory) where TSettings : ISettings;
    TSettings Load<TSettings>(ISettingsFactory<TSettings> settingsFactory, DataLoadingMode dataLoadingMode) where TSettings : ISettings;
    void LoadAndStoreAtomic<TSettings>(Action<TSettings> action, ISettingsFactory<TSettings> settingsFactory) where TSettings : ISettings;
    void LoadAndStore<TSettings>(Action<TSettings> action, ISettingsFactory<TSettings> settingsFactory) where TSettings : ISettings;
    void LoadAndStore<TSettings>(Action<TSettings> action, ISettingsFactory<TSettings> settingsFactory, DataLoadingMode dataLoadingMode) where TSettings : ISettings;
    IDisposable SubscribeForValueChanges(string name, Action<IEnumerable<string>> keyNamesChangedAction, SynchronizationContext? observeOnSynchronizationContext = null);
    void StoreValue<T>(Key key, T value);
    bool TryLoadValue<T>(Key key, out T? value);

}
