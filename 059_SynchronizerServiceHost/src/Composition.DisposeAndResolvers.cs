/*
 * Tears down the composition's cached singletons and tracked disposable instances, and registers
 * the resolvers used to look up the ServiceApplication root. Dispose swaps out the tracking array
 * and clears the singleton fields while holding the lock, then disposes the tracked objects after
 * releasing it, newest first. The static constructor creates one resolver for ServiceApplication
 * and stores it in two places: the generic per-type slot and a bucket table keyed by Type. Lookups
 * by generic type and by Type object therefore reach the same resolver instance. A type with no
 * registered resolver falls back to the base resolver, which throws.
 */
#pragma warning disable
// ReSharper disable All

namespace Synchronizer.ServiceHost
{
  internal partial class Composition : global::System.IDisposable
  {
    /// <summary>
    /// Resetting the index to zero means a second call finds nothing to dispose.
    /// </summary>
    public void Dispose()
    {
      int disposeIndex;
      object[] disposables;
      // Only the swap and the field clearing happen under the lock, so other threads never see a
      // half-reset state. The Dispose calls further down run after the lock is released.
      using (_lockM05D27di.EnterScope())
      {
        // The count and the array are copied into locals before the reset, so the loop below works
        // on the old set. The fresh array of four slots lets tracking start over from empty.
        disposeIndex = _disposeIndexM05D27di;
        _disposeIndexM05D27di = 0;
        disposables = _disposablesM05D27di;
        _disposablesM05D27di = new object[4];
        // Setting these fields to null drops the composition's own references to its cached
        // singleton instances.
        _singletonServiceHostEnvironmentFactoryM05D27di79 = null;
        _singletonServiceHostConfigurationM05D27di197 = null;
        _singletonAppInfoProviderM05D27di200 = null;
        _singletonDeploymentContextM05D27di56 = null;
        _singletonApplicationRecoveryAndRestartM05D27di80 = null;
        _singletonMutexFactoryM05D27di81 = null;
        _singletonSentryIOTelemetryM05D27di54 = null;
        _singletonILoggerM05D27di58 = null;
        _singletonCrossProcessDataBroadcasterFactoryM05D27di83 = null;
        _singletonPackageInstallConfigurationManagerM05D27di153 = null;
        _singletonFuncM05D27di159 = null;
        _singletonILoggerM05D27di67 = null;
        _singletonServiceOperationExecutorM05D27di84 = null;
        _singletonServiceFaultHandlerFactoryM05D27di85 = null;
        _singletonFuncM05D27di187 = null;
        _singletonILoggerM05D27di66 = null;
        _singletonFuncM05D27di183 = null;
        _singletonILoggerM05D27di64 = null;
        _singletonFuncM05D27di164 = null;
        _singletonILoggerM05D27di63 = null;
        _singletonFuncM05D27di160 = null;
        _singletonILoggerM05D27di62 = null;
        _singletonFuncM05D27di154 = null;
        _singletonILoggerM05D27di65 = null;
        _singletonFuncM05D27di144 = null;
        _singletonILoggerM05D27di61 = null;
        _singletonFuncM05D27di121 = null;
        _singletonILoggerM05D27di60 = null;
        _singletonILoggerM05D27di59 = null;
        _singletonServiceLoggerFactoryM05D27di57 = null;
        _singletonPackageUpdaterLoggerM05D27di88 = null;
        _singletonTimeProviderM05D27di108 = null;
        _singletonTestConfigurationM05D27di71 = null;
        _singletonReloadingXDocumentProviderM05D27di70 = null;
        _singletonXDocumentLoaderM05D27di69 = null;
        _singletonPackageUpdateContextM05D27di107 = null;
        _singletonCheckForUpdateStateHandlerM05D27di103 = null;
        _singletonUpdateRegisteredStateHandlerM05D27di106 = null;
        _singletonRegisterStagedUpdateStateHandlerM05D27di105 = null;
        _singletonFinalizePreviousPackageUpdateStateHandlerM05D27di104 = null;
        _singletonCheckForPackageUpdateIntervalProviderM05D27di77 = null;
        _singletonUninstallDeprecatedOptionalPackagesHandlerM05D27di112 = null;
        _singletonUpdateUriProviderM05D27di75 = null;
        _singletonAppInstallerDownloaderM05D27di109 = null;
        _singletonPackageContainerShutdownGuardM05D27di111 = null;
        _singletonPackageUpdateRepositoryM05D27di86 = null;
        _singletonLocalAppSettingsM05D27di158 = null;
        _singletonTelemetryRuntimeM05D27di55 = null;
        _singletonCriticalProcessesM05D27di74 = null;
        _singletonIProcessRegistryM05D27di52 = null;
        _singletonProcessRegistryFactoryM05D27di51 = null;
        _singletonUpdateChannelTypeProviderM05D27di72 = null;
        _singletonClientVersionProviderM05D27di76 = null;
        _singletonPermileProviderM05D27di176 = null;
        _singletonIInstallDataRegistriesM05D27di175 = null;
        _singletonProductRegistryPairM05D27di204 = null;
        _singletonDefaultAnalyticsConfigurationM05D27di205 = null;
        _singletonInstallConfigurationDataSourceFactoryM05D27di152 = null;
        _singletonInstallConfigurationNonTransientDataStoreFactoryM05D27di150 = null;
        _singletonFileInstallConfigurationDataStoreM05D27di148 = null;
        _singletonAppInstallerInstallConfigurationDataSourceM05D27di151 = null;
        _singletonDefaultInstallConfigurationDataGeneratorM05D27di149 = null;
        _singletonNotificationsSenderM05D27di87 = null;
        _singletonAppLauncherM05D27di110 = null;
        _singletonPackageUpdateRegistrarM05D27di89 = null;
        _singletonPackageUpdateManagerM05D27di92 = null;
        _singletonSynchronizerAppCloseNotifierM05D27di196 = null;
        _singletonUpdateDownloaderM05D27di90 = null;
        _singletonUpdateStagerM05D27di91 = null;
        _singletonPackageDependenciesProviderM05D27di99 = null;
        _singletonExternalPackageInstallationManagerM05D27di96 = null;
        _singletonExternalPackageInstallationDetectorM05D27di95 = null;
        _singletonExternalPackageInstallerM05D27di97 = null;
        _singletonComInstanceProviderM05D27di98 = null;
        _singletonWebView2InstallerM05D27di93 = null;
        _singletonWebView2InstallationDetectorM05D27di94 = null;
        _singletonAppInstallerDependenciesProviderM05D27di100 = null;
        _singletonAppxPackageReaderFactoryM05D27di101 = null;
        _singletonAppxManifestReaderM05D27di102 = null;
        _singletonAsyncXDocumentLoaderM05D27di179 = null;
        _singletonPackageUpdateValidatorM05D27di113 = null;
        _singletonWindowsPackageShortcutsManagerM05D27di125 = null;
        _singletonFuncM05D27di134 = null;
        _singletonFuncM05D27di132 = null;
        _singletonFuncM05D27di131 = null;
        _singletonPackageDesktopShortcutsRegistryM05D27di133 = null;
        _singletonShortcutDefinitionsProviderM05D27di136 = null;
        _singletonShortcutPathProviderM05D27di137 = null;
        _singletonShortcutFileInfoProviderM05D27di138 = null;
        _singletonWindowsShortcutRegistryServiceM05D27di139 = null;
        _singletonFuncM05D27di135 = null;
        _singletonWindowsVersionDetectorM05D27di141 = null;
        _singletonShortcutFileServiceM05D27di140 = null;
        _singletonEnvironmentContextM05D27di73 = null;
        _singletonTagManagerDownloadTaskM05D27di174 = null;
        _singletonDownloaderConfigurationM05D27di172 = null;
        _singletonTagManagerSettingsStorageM05D27di169 = null;
        _singletonTagManagerJsonLoaderWithFallbackM05D27di170 = null;
        _singletonServiceTagManagerLoggerM05D27di168 = null;
        _singletonTagManagerAppConfigurationProviderM05D27di171 = null;
        _singletonSharedSettingsRepositoryM05D27di53 = null;
        _singletonIResourcePackagesServiceM05D27di180 = null;
        _singletonServiceHostSessionEndTrackerM05D27di192 = null;
        _singletonLocalSettingsApplicationRestartRegisterM05D27di194 = null;
        _singletonAppInstallerResourcePackagesProviderM05D27di178 = null;
        _singletonAppUriProviderM05D27di181 = null;
        _singletonUpdatePublisherServiceM05D27di182 = null;
        _singletonAppxBundleManifestReaderM05D27di177 = null;
        _singletonPrimaryTileServiceM05D27di191 = null;
        _singletonServiceHostWindowsMessageLoopM05D27di82 = null;
        _singletonPackageUninstallShortcutCleanerM05D27di130 = null;
        _singletonServiceHostSessionEndTrackerM05D27di193 = null;
        _singletonPackageCatalogPackageUninstallDetectorM05D27di127 = null;
        _singletonShortcutFileEraserM05D27di128 = null;
        _singletonPackageShortcutDiscoveryM05D27di129 = null;
        _singletonIRegistryPackageInfoM05D27di126 = null;
      }

      // The post-decrement walks indices from the old count minus one down to zero. With three
      // tracked entries the order is [2], [1], [0], the reverse of the order they were added.
      while (disposeIndex-- > 0)
      {
        // The type pattern skips entries that are not IDisposable, and it also skips null slots.
        if (disposables[disposeIndex] is global::System.IDisposable disposableInstance)
        {
          // Each exception is swallowed so that one failing Dispose does not stop the remaining
          // objects from being disposed.
          try
          {
            disposableInstance.Dispose();
          }
          catch (global::System.Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Fallback resolver for any T that has no registration. Value is a separate static field for
    /// each closed generic type, so overriding it for one T leaves every other T on this throwing
    /// default.
    /// </summary>
    private class ResolverM05D27di<T> : global::Pure.DI.IResolver<Composition, T>
    {
      public static global::Pure.DI.IResolver<Composition, T> Value = new ResolverM05D27di<T>();
      /// <summary>
      /// The message is built from the two message fragments plus the requested type's name.
      /// </summary>
      public virtual T Resolve(Composition composite) => throw new global::System.InvalidOperationException($"{CannotResolveMessageM05D27di}{OfTypeMessageM05D27di}{typeof(T)}.");
      public virtual T ResolveByTag(Composition composite, object tag) => throw new global::System.InvalidOperationException($"{CannotResolveMessageM05D27di}\u0022{tag}\u0022 {OfTypeMessageM05D27di}{typeof(T)}.");
    }

    /// <summary>
    /// Resolver registered for ServiceApplication, which hands back the composition's Root
    /// property.
    /// </summary>
    private sealed class ResolverM05D27di_0000 : ResolverM05D27di<global::QuareFen.Services.ServiceApplication>
    {
      public override global::QuareFen.Services.ServiceApplication Resolve(Composition composition) => composition.Root;
      /// <summary>
      /// Only a null tag counts as a match, meaning an untagged request. Any non-null tag goes to
      /// the base method and throws.
      /// </summary>
      public override global::QuareFen.Services.ServiceApplication ResolveByTag(Composition composition, object tag) =>
        tag switch
        {
          null => composition.Root,
          _ => base.ResolveByTag(composition, tag)
        };
    }

    /// <summary>
    /// Runs once before the type is first used, so the registrations are in place before any
    /// resolve call.
    /// </summary>
    static Composition()
    {
      var resolver0 = new ResolverM05D27di_0000();
      // Replacing Value for this closed generic type routes resolution of ServiceApplication by
      // generic type to resolver0 instead of the throwing default.
      ResolverM05D27di<global::QuareFen.Services.ServiceApplication>.Value = resolver0;
      // The table holds a single pair that maps the ServiceApplication Type to the same resolver0
      // instance. This makes a lookup by Type object reach the same resolver. The count 1u matches
      // that one pair, and Create reports the bucket size it chose through the out field.
      _bucketsM05D27di = global::Pure.DI.Buckets<global::System.Type, global::Pure.DI.IResolver<Composition, object>>.Create(1u, out _bucketSizeM05D27di, new global::Pure.DI.Pair<global::System.Type, global::Pure.DI.IResolver<Composition, object>>[] { new global::Pure.DI.Pair<global::System.Type, global::Pure.DI.IResolver<Composition, object>>(typeof(global::QuareFen.Services.ServiceApplication), resolver0) });
    }
  }
}
