/*
 * Maps an application-settings interface onto the QuareFen local-storage repository through
 * extension methods on ISettingsRepository. Each Read, Write, ReadWriteAtomic and subscription
 * call gives the repository one shared factory. That factory's CreateSettings builds a private
 * IApplicationSettingsImpl, which derives from the library's Settings base and answers its
 * overrides from three static tables. propertyNameToKey gives each C# property a Key in the
 * PdfApplicationSettings category, and keyNameToPropertyName turns changed key names back into
 * property names for subscribers. defaultValues supplies fallbacks for settings absent from
 * storage, so adding a setting means a new property, entries in both name maps and, optionally, a
 * default.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;

namespace PDFCommon.Settings
{
    /// <summary>
    /// An extension class that does the same thing as IApplicationSettings
    /// but without the need to expose that the caller retrieves values from SettingsRepository
    /// </summary>
    internal static class IApplicationSettingsExtensions
    {
        /// <summary>
        /// See real implementation here IApplicationSettingsExtensions.IApplicationSettingsImpl
        /// We cannot directly call Load&lt;IApplicationSettings&gt; as the generic cast won't work as expected
        /// </summary>
        /// <typeparam name="T">Type of settings required from caller.</typeparam>
        /// <param name="repository">repository instance the method is called on.</param>
        /// <returns>The Settings instance that can be cast to T.</returns>
        public static T Read<T>(this ISettingsRepository repository)
            where T : class, IApplicationSettings
        {
            // Asks the repository for the settings through the shared factory, then narrows the
            // result with as: if the returned object does not implement T, the caller gets null
            // rather than an InvalidCastException. The type argument of Load is fixed to
            // IApplicationSettings because the factory is typed to that interface.
            return repository.Load<IApplicationSettings>(settingsFactory) as T;
        }

        /// <summary>
        /// See real implementation here IApplicationSettingsExtensions.IApplicationSettingsImpl
        /// We cannot directly call Load&lt;IApplicationSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <typeparam name="T">Type of settings required from caller.</typeparam>
        /// <param name="repository">repository instance the method is called on.</param>
        /// <param name="dataLoadingMode">custom load strategy.</param>
        /// <returns>The Settings instance that can be cast to T.</returns>
        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
            where T : class, IApplicationSettings
        {
            // Same as the parameterless Read, but passes the caller's DataLoadingMode on to Load.
            // The generic argument is inferred from the factory as IApplicationSettings, and the
            // result is narrowed to T with as, which gives null on a mismatch.
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }

        /// <summary>
        /// See real implementation here IApplicationSettingsExtensions.IApplicationSettingsImpl
        /// We cannot directly call SubscribeForValueChanges as the generic cast won't work as expected.
        /// </summary>
        /// <typeparam name="T">Type of settings for this caller.</typeparam>
        /// <param name="repository">current repository.</param>
        /// <param name="action">callback containing a list of names corresponding to settings which were changed.</param>
        /// <param name="observeOnSynchronizationContext">SynchronizationContext instarce in which the callback is prefered to be executed.</param>
        /// <returns>An instance which can be used to cancel settings change notification.</returns>
        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, IApplicationSettings
        {
            // Subscribes to the whole PdfApplicationSettings category and wraps the callback so it
            // receives C# property names instead of storage key names. Because Select is lazy,
            // GetPropertyName runs only when the callback enumerates the sequence, and again on
            // each enumeration. A key name missing from keyNameToPropertyName throws
            // KeyNotFoundException at that point, inside the callback. The IDisposable returned is
            // the repository's own subscription handle.
            return repository.SubscribeForValueChanges(
                IApplicationSettingsExtensions.IApplicationSettingsImpl.CategoryName,
                changedKeyNames => action.Invoke(
                    changedKeyNames.Select(keyName => IApplicationSettingsExtensions.IApplicationSettingsImpl.GetPropertyName(keyName))),
                observeOnSynchronizationContext);
        }

        /// <summary>
        /// See real implementation here IApplicationSettingsExtensions.IApplicationSettingsImpl
        /// We cannot directly call Store&lt;IApplicationSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <param name="repository">current repository.</param>
        /// <param name="settings">settings instance to be stored.</param>
        public static void Write(
            this ISettingsRepository repository, IApplicationSettings settings)
        {
            // Hands an already populated settings object back to the repository, together with the
            // factory for this category.
            repository.Store(settings, settingsFactory);
        }

        /// <summary>
        /// See real implementation here IApplicationSettingsExtensions.IApplicationSettingsImpl
        /// We cannot directly call LoadAndStore&lt;IApplicationSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <param name="repository">current repository.</param>
        /// <param name="action">callback providing current instance and needed to do modifications in.</param>
        /// <param name="dataLoadingMode">custom load strategy.</param>
        public static void Write(
            this ISettingsRepository repository,
            Action<IApplicationSettings> action,
            DataLoadingMode dataLoadingMode)
        {
            // Forwards the callback and the shared factory to LoadAndStore with the caller's
            // DataLoadingMode. The callback receives the IApplicationSettings instance it is meant
            // to modify.
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        /// <summary>
        /// See real implementation here IApplicationSettingsExtensions.IApplicationSettingsImpl
        /// We cannot directly call LoadAndStore&lt;IApplicationSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <param name="repository">current repository.</param>
        /// <param name="action">callback providing current instance and needed to do modifications in.</param>
        public static void Write(
            this ISettingsRepository repository, Action<IApplicationSettings> action)
        {
            // Same as the overload above, but leaves the loading mode to LoadAndStore's own
            // overload.
            repository.LoadAndStore(action, settingsFactory);
        }

        /// <summary>
        /// See real implementation here IApplicationSettingsExtensions.IApplicationSettingsImpl
        /// We cannot directly call LoadAndStoreAtomic&lt;IApplicationSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <param name="repository">current repository.</param>
        /// <param name="action">callback providing current instance and needed to do notifications in.</param>
		// we need this to match the LoadAndStoreAtomic coding pattern
		public static void ReadWriteAtomic(
            this ISettingsRepository repository, Action<IApplicationSettings> action
			)
        {
            // Uses LoadAndStoreAtomic instead of LoadAndStore. This method only passes the
            // callback and the shared factory through, so any atomic behaviour comes from the
            // repository itself.
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }

        /// <summary>
        /// Single factory used by every method above. It holds no state, so one instance serves all
        /// calls. It is created with the class's static fields, before the first of these methods
        /// runs.
        /// </summary>
        static ISettingsFactory<IApplicationSettings> settingsFactory =
            new IApplicationSettingsFactoryImpl();

        /// <summary>
        /// Builds a new IApplicationSettingsImpl on each CreateSettings call. It is the only link
        /// between the repository's generic API and the private implementation class.
        /// </summary>
        private class IApplicationSettingsFactoryImpl : ISettingsFactory<IApplicationSettings>
        {
            public IApplicationSettings CreateSettings()
            {
                return new IApplicationSettingsExtensions.IApplicationSettingsImpl();
            }
        }

        /// <summary>
        /// Settings object for the PdfApplicationSettings category. Each property reads through the
        /// base GetProperty and writes through SetProperty. The overrides at the bottom let the
        /// base class turn property names into keys and fall back to defaults.
        /// </summary>
        private class IApplicationSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IApplicationSettings
        {
            /// <summary>
            /// Name of the category that stores settings relevant for this instance.
            /// </summary>
            public static string CategoryName = "PdfApplicationSettings";

            #region Static

            /// <summary>
            /// Fallback values returned by GetDefaultValue for settings not found in storage. Each
            /// boxed value must have exactly the property's type, because GetDefaultValue unboxes
            /// it with (T). For example, TextSize is 10.0 (a double) and FontWeight is 400 (an
            /// int); writing 10 for TextSize would box an int, and unboxing that as double throws
            /// InvalidCastException. Properties absent here, such as BottomMargin or Paper, fall
            /// back to default(T): 0.0 and null respectively.
            /// </summary>
            static Dictionary<string, object> defaultValues = new Dictionary<string, object>()
            {
                { nameof(UseLogicalPageNumbers), true},
                { nameof(VerifySignaturesOnDocumentOpen), true},
                { nameof(PerformRevocationChecks), true},
                { nameof(IsThumbnailsViewExpanded), true},
                { nameof(IsCommentsViewExpanded), true},
                { nameof(UseLastTextEditorSettings), true},
                { nameof(TextSize), 10.0},
                { nameof(TextColor), "#000000"},
                { nameof(FontFamilyName), "Arial"},
                { nameof(FontStyle), "Normal"},
                { nameof(FontWeight), 400},
                { nameof(FontStretch), 5},
                { nameof(TextAlign), "Left"},
                { nameof(LineHeight), 1.2},
                { nameof(HorizontalTextScaling), 100.0},
                { nameof(IsCompressImagesEnabled), true},
                { nameof(CompressImagesPercentage), 30},
                { nameof(CompressImagesDpi), 4},
                { nameof(ScanRecognizeText), true},
            };

            /// <summary>
            /// Maps each property name to its storage Key. Every key is built by CreateNewKey, with
            /// the property name as key name and CategoryName as category. Static field
            /// initializers run in textual order, so CategoryName must stay declared above this
            /// table, or the keys would be created with a null category. A property with no entry
            /// here makes GetKey throw KeyNotFoundException.
            /// </summary>
            static Dictionary<string, Key> propertyNameToKey =
                new Dictionary<string, Key>()
                    {
                        {nameof(UseLogicalPageNumbers), CreateNewKey(nameof(UseLogicalPageNumbers))},
                        {nameof(VerifySignaturesOnDocumentOpen), CreateNewKey(nameof(VerifySignaturesOnDocumentOpen))},
                        {nameof(PerformRevocationChecks), CreateNewKey(nameof(PerformRevocationChecks))},
                        {nameof(IsThumbnailsViewExpanded), CreateNewKey(nameof(IsThumbnailsViewExpanded))},
                        {nameof(IsCommentsViewExpanded), CreateNewKey(nameof(IsCommentsViewExpanded))},
                        {nameof(SignaturesValidationTime), CreateNewKey(nameof(SignaturesValidationTime))},
                        {nameof(BookmarksUriHistoryList), CreateNewKey(nameof(BookmarksUriHistoryList))},
                        {nameof(TimeStampServers), CreateNewKey(nameof(TimeStampServers))},
                        {nameof(LastUsedScanner), CreateNewKey(nameof(LastUsedScanner))},
                        {nameof(DontShowFlattenWarning), CreateNewKey(nameof(DontShowFlattenWarning))},
                        {nameof(UseLastTextEditorSettings), CreateNewKey(nameof(UseLastTextEditorSettings))},
                        {nameof(TextSize), CreateNewKey(nameof(TextSize))},
                        {nameof(TextColor), CreateNewKey(nameof(TextColor))},
                        {nameof(FontFamilyName), CreateNewKey(nameof(FontFamilyName))},
                        {nameof(FontStyle), CreateNewKey(nameof(FontStyle))},
                        {nameof(FontWeight), CreateNewKey(nameof(FontWeight))},
                        {nameof(FontStretch), CreateNewKey(nameof(FontStretch))},
                        {nameof(TextAlign), CreateNewKey(nameof(TextAlign))},
                        {nameof(LineHeight), CreateNewKey(nameof(LineHeight))},
                        {nameof(BottomMargin), CreateNewKey(nameof(BottomMargin))},
                        {nameof(CharSpacing), CreateNewKey(nameof(CharSpacing))},
                        {nameof(HorizontalTextScaling), CreateNewKey(nameof(HorizontalTextScaling))},
                        {nameof(SignaturesCount), CreateNewKey(nameof(SignaturesCount))},
                        {nameof(ConvertLanguages), CreateNewKey(nameof(ConvertLanguages))},
                        {nameof(OCRLanguages), CreateNewKey(nameof(OCRLanguages))},
                        {nameof(IsCompressImagesEnabled), CreateNewKey(nameof(IsCompressImagesEnabled))},
                        {nameof(CompressImagesPercentage), CreateNewKey(nameof(CompressImagesPercentage))},
                        {nameof(IsCompressImagesDpiEnabled), CreateNewKey(nameof(IsCompressImagesDpiEnabled))},
                        {nameof(CompressImagesDpi), CreateNewKey(nameof(CompressImagesDpi))},
                        {nameof(ScanRecognizeText), CreateNewKey(nameof(ScanRecognizeText))},
                        {nameof(PageWidth), CreateNewKey(nameof(PageWidth))},
                        {nameof(PageHeight), CreateNewKey(nameof(PageHeight))},
                        {nameof(Paper), CreateNewKey(nameof(Paper))},
                        {nameof(PinnedHomeScreenFeatures), CreateNewKey(nameof(PinnedHomeScreenFeatures))},
                        {nameof(OnboardingStarted), CreateNewKey(nameof(OnboardingStarted))},
                        {nameof(IsLeftPaneCollapsed), CreateNewKey(nameof(IsLeftPaneCollapsed))},
                        {nameof(IsRightPaneCollapsed), CreateNewKey(nameof(IsRightPaneCollapsed))},
                        {nameof(IsAlignmentGuidesOn), CreateNewKey(nameof(IsAlignmentGuidesOn))},
                    };

            /// <summary>
            /// Starts empty and is replaced in the static constructor, which runs after all static
            /// field initializers. It is the reverse of propertyNameToKey and is read only by
            /// GetPropertyName.
            /// </summary>
            static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            /// <summary>
            /// Every key built here shares CategoryName, which is also the category that
            /// SubscribeForNotifications listens on.
            /// </summary>
            static Key CreateNewKey(string name) => new Key(name, CategoryName);

            #endregion

            /// <summary>
            /// Runs once, before the class is first used and after the field initializers above
            /// have finished.
            /// </summary>
            static IApplicationSettingsImpl()
            {
                // Key names equal property names because CreateNewKey uses the property name as
                // the key name, so every entry maps a name to itself. This list has to stay in
                // step with propertyNameToKey: a key present there but missing here throws
                // KeyNotFoundException in GetPropertyName when a change notification for it is
                // enumerated.
                keyNameToPropertyName =
                    new Dictionary<string, string>()
                        {
                            {nameof(UseLogicalPageNumbers), nameof(UseLogicalPageNumbers)},
                            {nameof(VerifySignaturesOnDocumentOpen), nameof(VerifySignaturesOnDocumentOpen)},
                            {nameof(PerformRevocationChecks), nameof(PerformRevocationChecks)},
                            {nameof(IsThumbnailsViewExpanded), nameof(IsThumbnailsViewExpanded)},
                            {nameof(IsCommentsViewExpanded), nameof(IsCommentsViewExpanded)},
                            {nameof(SignaturesValidationTime), nameof(SignaturesValidationTime)},
                            {nameof(BookmarksUriHistoryList), nameof(BookmarksUriHistoryList)},
                            {nameof(TimeStampServers), nameof(TimeStampServers)},
                            {nameof(LastUsedScanner), nameof(LastUsedScanner)},
                            {nameof(DontShowFlattenWarning), nameof(DontShowFlattenWarning)},
                            {nameof(UseLastTextEditorSettings), nameof(UseLastTextEditorSettings)},
                            {nameof(TextSize), nameof(TextSize)},
                            {nameof(TextColor), nameof(TextColor)},
                            {nameof(FontFamilyName), nameof(FontFamilyName)},
                            {nameof(FontStyle), nameof(FontStyle)},
                            {nameof(FontWeight), nameof(FontWeight)},
                            {nameof(FontStretch), nameof(FontStretch)},
                            {nameof(TextAlign), nameof(TextAlign)},
                            {nameof(LineHeight), nameof(LineHeight)},
                            {nameof(BottomMargin), nameof(BottomMargin)},
                            {nameof(CharSpacing), nameof(CharSpacing)},
                            {nameof(HorizontalTextScaling), nameof(HorizontalTextScaling)},
                            {nameof(SignaturesCount), nameof(SignaturesCount)},
                            {nameof(ConvertLanguages), nameof(ConvertLanguages)},
                            {nameof(OCRLanguages), nameof(OCRLanguages)},
                            {nameof(IsCompressImagesEnabled), nameof(IsCompressImagesEnabled)},
                            {nameof(CompressImagesPercentage), nameof(CompressImagesPercentage)},
                            {nameof(IsCompressImagesDpiEnabled), nameof(IsCompressImagesDpiEnabled)},
                            {nameof(CompressImagesDpi), nameof(CompressImagesDpi)},
                            {nameof(ScanRecognizeText), nameof(ScanRecognizeText)},
                            {nameof(PageWidth), nameof(PageWidth)},
                            {nameof(PageHeight), nameof(PageHeight)},
                            {nameof(Paper), nameof(Paper)},
                            {nameof(PinnedHomeScreenFeatures), nameof(PinnedHomeScreenFeatures)},
                            {nameof(OnboardingStarted), nameof(OnboardingStarted)},
                            {nameof(IsLeftPaneCollapsed), nameof(IsLeftPaneCollapsed)},
                            {nameof(IsRightPaneCollapsed), nameof(IsRightPaneCollapsed)},
                            {nameof(IsAlignmentGuidesOn), nameof(IsAlignmentGuidesOn)},
                        };
            }

            public bool UseLogicalPageNumbers
            {
                // If UseLogicalPageNumbers is missing from storage, GetDefaultValue finds true for
                // this name in defaultValues.
                get => GetProperty<bool>(nameof(UseLogicalPageNumbers));
                set => SetProperty(value);
            }

            public bool VerifySignaturesOnDocumentOpen
            {
                get => GetProperty<bool>(nameof(VerifySignaturesOnDocumentOpen));
                set => SetProperty(value);
            }

            public bool PerformRevocationChecks
            {
                get => GetProperty<bool>(nameof(PerformRevocationChecks));
                set => SetProperty(value);
            }

            public bool IsThumbnailsViewExpanded
            {
                get => GetProperty<bool>(nameof(IsThumbnailsViewExpanded));
                set => SetProperty(value);
            }

            public bool IsCommentsViewExpanded
            {
                get => GetProperty<bool>(nameof(IsCommentsViewExpanded));
                set => SetProperty(value);
            }

            public PDF.SignatureValidationTime SignaturesValidationTime
            {
                // SignaturesValidationTime has no entry in defaultValues, so GetDefaultValue
                // yields the enum's default, its zero value.
                get => GetProperty<PDF.SignatureValidationTime>(nameof(SignaturesValidationTime));
                set => SetProperty(value);
            }

            public string BookmarksUriHistoryList
            {
                // No default is registered for this string, so GetDefaultValue returns null.
                get => GetProperty<string>(nameof(BookmarksUriHistoryList));
                set => SetProperty(value);
            }

            public string TimeStampServers
            {
                get => GetProperty<string>(nameof(TimeStampServers));
                set => SetProperty(value);
            }

            public string LastUsedScanner
            {
                get => GetProperty<string>(nameof(LastUsedScanner));
                set => SetProperty(value);
            }

            public bool DontShowFlattenWarning
            {
                get => GetProperty<bool>(nameof(DontShowFlattenWarning));
                set => SetProperty(value);
            }

            public bool UseLastTextEditorSettings
            {
                get => GetProperty<bool>(nameof(UseLastTextEditorSettings));
                set => SetProperty(value);
            }

            public double TextSize
            {
                // The name passed here must match the key in defaultValues, so that
                // GetDefaultValue finds 10.0 and unboxes it as a double.
                get => GetProperty<double>(nameof(TextSize));
                set => SetProperty(value);
            }

            public string TextColor
            {
                get => GetProperty<string>(nameof(TextColor));
                set => SetProperty(value);
            }

            public string FontFamilyName
            {
                get => GetProperty<string>(nameof(FontFamilyName));
                set => SetProperty(value);
            }

            public string FontStyle
            {
                get => GetProperty<string>(nameof(FontStyle));
                set => SetProperty(value);
            }

            public int FontWeight
            {
                // The default here is the boxed int 400, which matches the int type read by this
                // getter.
                get => GetProperty<int>(nameof(FontWeight));
                set => SetProperty(value);
            }

            public int FontStretch
            {
                get => GetProperty<int>(nameof(FontStretch));
                set => SetProperty(value);
            }

            public string TextAlign
            {
                get => GetProperty<string>(nameof(TextAlign));
                set => SetProperty(value);
            }

            public double LineHeight
            {
                get => GetProperty<double>(nameof(LineHeight));
                set => SetProperty(value);
            }

            public double BottomMargin
            {
                // BottomMargin and CharSpacing have keys but no defaults, so GetDefaultValue gives
                // 0.0 for both.
                get => GetProperty<double>(nameof(BottomMargin));
                set => SetProperty(value);
            }

            public double CharSpacing
            {
                get => GetProperty<double>(nameof(CharSpacing));
                set => SetProperty(value);
            }

            public double HorizontalTextScaling
            {
                get => GetProperty<double>(nameof(HorizontalTextScaling));
                set => SetProperty(value);
            }

            public int SignaturesCount
            {
                get => GetProperty<int>(nameof(SignaturesCount));
                set => SetProperty(value);
            }

            public string ConvertLanguages
            {
                get => GetProperty<string>(nameof(ConvertLanguages));
                set => SetProperty(value);
            }

            public string OCRLanguages
            {
                get => GetProperty<string>(nameof(OCRLanguages));
                set => SetProperty(value);
            }

            public bool IsCompressImagesEnabled
            {
                get => GetProperty<bool>(nameof(IsCompressImagesEnabled));
                set => SetProperty(value);
            }

            public int CompressImagesPercentage
            {
                get => GetProperty<int>(nameof(CompressImagesPercentage));
                set => SetProperty(value);
            }

            public bool IsCompressImagesDpiEnabled
            {
                get => GetProperty<bool>(nameof(IsCompressImagesDpiEnabled));
                set => SetProperty(value);
            }

            public int CompressImagesDpi
            {
                // CompressImagesDpi defaults to the int 4. IsCompressImagesDpiEnabled above has no
                // default, so it reads false.
                get => GetProperty<int>(nameof(CompressImagesDpi));
                set => SetProperty(value);
            }

            public bool ScanRecognizeText
            {
                get => GetProperty<bool>(nameof(ScanRecognizeText));
                set => SetProperty(value);
            }

            public double PageWidth
            {
                get => GetProperty<double>(nameof(PageWidth));
                set => SetProperty(value);
            }

            public double PageHeight
            {
                get => GetProperty<double>(nameof(PageHeight));
                set => SetProperty(value);
            }

            public PaperKind? Paper
            {
                // This is a nullable PaperKind from System.Drawing.Printing. With no default
                // registered, GetDefaultValue returns null for it rather than a paper size.
                get => GetProperty<PaperKind?>(nameof(Paper));
                set => SetProperty(value);
            }

            public string PinnedHomeScreenFeatures
            {
                get => GetProperty<string>(nameof(PinnedHomeScreenFeatures));
                set => SetProperty(value);
            }

            public bool OnboardingStarted
            {
                // OnboardingStarted and the pane and guide flags below have no defaults, so each
                // reads false until a value is stored.
                get => GetProperty<bool>(nameof(OnboardingStarted));
                set => SetProperty(value);
            }

            public bool IsLeftPaneCollapsed
            {
                get => GetProperty<bool>(nameof(IsLeftPaneCollapsed));
                set => SetProperty(value);
            }

            public bool IsRightPaneCollapsed
            {
                get => GetProperty<bool>(nameof(IsRightPaneCollapsed));
                set => SetProperty(value);
            }

            public bool IsAlignmentGuidesOn
            {
                get => GetProperty<bool>(nameof(IsAlignmentGuidesOn));
                set => SetProperty(value);
            }

            /// <summary>
            /// Gets the value that is considered default for a given property name.
            /// It would be used if missing from the underlying storage.
            /// </summary>
            /// <typeparam name="T">Type of the property.</typeparam>
            /// <param name="propertyName">Name of the property.</param>
            /// <returns>Instance representing default value.</returns>
            protected override T GetDefaultValue<T>(string propertyName)
            {
                // Looks up the fallback by property name; a name with no entry falls through to
                // default(T).
                if (defaultValues.TryGetValue(propertyName, out var value))
                {
                    // This is an unboxing cast. It throws InvalidCastException unless the stored
                    // object is exactly T, or T's underlying type when T is nullable; an int
                    // stored for a double property is one such failure.
                    return (T)value;
                }

                // generics need this in case no value is defined
                return default;
            }

            protected override IReadOnlyCollection<Key> GetKeys()
            {
                // Returns the dictionary's ValueCollection, a live view rather than a copy,
                // holding one Key per property.
                return propertyNameToKey.Values;
            }

            /// <summary>
            /// Gets the name of the property given the corresponding setting name.
            /// </summary>
            /// <param name="keyName">Name of the setting.</param>
            /// <returns>Name of the corresponding C# property.</returns>
            public static string GetPropertyName(string keyName)
            {
                // Uses the indexer rather than TryGetValue, so a key name not in the table throws
                // KeyNotFoundException. The only caller is the projection in
                // SubscribeForNotifications.
                return keyNameToPropertyName[keyName];
            }

            protected override Key GetKey(string propertyName)
            {
                // Resolves a property name to its Key through the indexer, so a property missing
                // from propertyNameToKey throws KeyNotFoundException instead of yielding a key.
                return propertyNameToKey[propertyName];
            }
        }
    }
}
