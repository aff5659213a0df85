/*
 * Wraps a key path under HKEY_CURRENT_USER whose handle is opened later. The constructor only
 * records the path. Open or OpenOrCreate must succeed before the value and sub-key methods are
 * used; until then those methods throw InvalidOperationException. Registry operations throw
 * ObjectDisposedException after Dispose. DeleteSubKeyTree works from the path alone through the
 * parent key, so it needs no open handle. The path is split at its last backslash into parent and
 * leaf, and both parts are cached on first use.
 */
using Microsoft.Win32;

namespace QuareFen.Windows.Appx
{
    public class MsRegistryKey : IMsRegistryKeyInfo, IDisposable
    {
        /// <summary>
        /// This stays null until Open or OpenOrCreate returns a key. Because a failed Open leaves
        /// it null, Open may be retried.
        /// </summary>
        private RegistryKey? registryKey;
        private readonly bool writable;
        private bool disposedValue;
        private string keyName;
        private string baseKeyName;

        /// <summary>
        /// Throws for a null, empty or whitespace-only path. Any other path is stored as given,
        /// without trimming or validation.
        /// </summary>
        public MsRegistryKey(string fullName, bool writable)
        {
            if (string.IsNullOrWhiteSpace(fullName))
            {
                throw new ArgumentException($"'{nameof(fullName)}' cannot be null or whitespace.", nameof(fullName));
            }

            this.writable = writable;
            this.Name = fullName;
        }

        /// <summary>
        /// Returns a new, unopened instance for the child path. The caller owns it and must open
        /// and dispose it. This instance does not need to be open or undisposed for the call.
        /// </summary>
        public MsRegistryKey GetSubKey(string subKeyName, bool writable) => new MsRegistryKey(Name + "\\" + subKeyName, writable);

        public string Name { get; }

        /// <summary>
        /// The leaf name after the last backslash: 'Software\A\B' gives 'B'. A path with no
        /// backslash is its own leaf.
        /// </summary>
        private string SubKeyName
        {
            get
            {
                if (keyName == null)
                {
                    int lastIndexOfBackslash = Name.LastIndexOf('\\');

                    if (lastIndexOfBackslash != -1)
                    {
                        keyName = Name.Substring(lastIndexOfBackslash + 1);
                    }
                    else
                    {
                        keyName = Name;
                    }
                }

                return keyName;
            }
        }

        /// <summary>
        /// The parent path before the last backslash: 'Software\A\B' gives 'Software\A'. A
        /// single-segment path gives an empty string.
        /// </summary>
        private string BaseKeyName
        {
            get
            {
                if (baseKeyName == null)
                {
                    int lastIndexOfBackslash = Name.LastIndexOf('\\');

                    if (lastIndexOfBackslash != -1)
                    {
                        baseKeyName = Name.Substring(0, lastIndexOfBackslash);
                    }
                    else
                    {
                        baseKeyName = string.Empty;
                    }
                }

                return baseKeyName;
            }
        }

        public void DeleteValue(string valueName)
        {
            CheckDisposed();

            if (registryKey is null)
            {
                throw new InvalidOperationException("Registry key is not opened.");
            }

            // RegistryKey.DeleteValue throws when the named value does not exist, so call
            // DoesValueExist first when the value may be absent.
            registryKey.DeleteValue(valueName);
        }

        public void DeleteIfEmpty()
        {
            CheckDisposed();

            if (registryKey is null)
            {
                throw new InvalidOperationException("Registry key is not opened.");
            }

            // A key can only be deleted through its parent, so the parent is reopened writable
            // from HKCU by path. The emptiness check reads this instance's own handle, which stays
            // open after the key is removed.
            using (var parentRegistryKey = Registry.CurrentUser.OpenSubKey(this.BaseKeyName, writable: true))
            {
                if (registryKey.ValueCount == 0 && registryKey.SubKeyCount == 0)
                {
                    // Because the key has no values or sub-keys at this point, the deletion cannot
                    // fail for being non-empty. A key already gone is ignored.
                    parentRegistryKey.DeleteSubKey(this.SubKeyName, throwOnMissingSubKey: false);
                }
            }
        }

        public void DeleteSubKeyTree()
        {
            CheckDisposed();

            using (var parentRegistryKey = Registry.CurrentUser.OpenSubKey(this.BaseKeyName, writable: true))
            {
                if (parentRegistryKey is null)
                {
                    return;
                }

                // Removes this key and everything below it. A missing parent or a missing key ends
                // the call quietly.
                parentRegistryKey.DeleteSubKeyTree(this.SubKeyName, throwOnMissingSubKey: false);
            }
        }

        public bool DoesSubKeyExists(string subKeyName)
        {
            CheckDisposed();

            if (registryKey is null)
            {
                throw new InvalidOperationException("Registry key is not opened.");
            }

            // The name is relative to this key. The temporary handle is disposed at once, and only
            // whether the key exists is reported.
            using (var registrySubKey = registryKey.OpenSubKey(subKeyName, writable: false))
            {
                return registrySubKey is not null;
            }
        }

        public bool Open()
        {
            CheckDisposed();

            if (registryKey is not null)
            {
                throw new InvalidOperationException("The registry key is already open.");
            }

            // Opens the key with write access. It returns false, and leaves the handle null, when
            // the key does not exist.
            this.registryKey = Registry.CurrentUser.OpenSubKey(Name, writable: true);

            return this.registryKey is not null;
        }

        public bool OpenOrCreate()
        {
            CheckDisposed();

            if (registryKey is not null)
            {
                throw new InvalidOperationException("The registry key is already open.");
            }

            // CreateSubKey opens an existing key or creates it together with any missing parent
            // keys.
            this.registryKey = Registry.CurrentUser.CreateSubKey(Name, writable: true);

            return this.registryKey is not null;
        }

        public IDictionary<string, object> GetValues()
        {
            CheckDisposed();

            if (registryKey is null)
            {
                throw new InvalidOperationException("Registry key is not opened.");
            }

            // Returns a snapshot copy. Later registry changes do not show in it, and its keys
            // compare case-sensitively even though registry value names do not.
            Dictionary<string, object> values = new();

            foreach (string valueName in this.registryKey.GetValueNames())
            {
                values[valueName] = this.registryKey.GetValue(valueName);
            }

            return values;
        }

        public IEnumerable<string> GetSubKeyNames()
        {
            CheckDisposed();

            if (registryKey is null)
            {
                throw new InvalidOperationException("Registry key is not opened.");
            }

            // The names of direct children only; deeper descendants are not listed.
            return this.registryKey.GetSubKeyNames();
        }

        public T? GetValue<T>(string valueName) where T : class
        {
            CheckDisposed();

            if (registryKey is null)
            {
                throw new InvalidOperationException("Registry key is not opened.");
            }

            // Returns null when the value is missing or holds a different type. For example, a
            // DWORD read as string gives null; no conversion is attempted.
            return this.registryKey.GetValue(valueName) as T;
        }

        /// <summary>
        /// Each overload fixes the stored kind from the CLR type: string is stored as REG_SZ, long
        /// as REG_QWORD and int as REG_DWORD.
        /// </summary>
        public void SetValue(string valueName, string value)
        {
            SetValueInternal(valueName, value, RegistryValueKind.String);
        }

        public void SetValue(string valueName, long value)
        {
            SetValueInternal(valueName, value, RegistryValueKind.QWord);
        }

        public void SetValue(string valueName, int value)
        {
            SetValueInternal(valueName, value, RegistryValueKind.DWord);
        }

        private void SetValueInternal(string valueName, object value, RegistryValueKind registryValueKind)
        {
            CheckDisposed();

            if (registryKey is null)
            {
                throw new InvalidOperationException("Registry key is not opened.");
            }

            this.registryKey.SetValue(valueName, value, registryValueKind);
        }

        public bool DoesValueExist(string valueName)
        {
            CheckDisposed();

            if (registryKey is null)
            {
                throw new InvalidOperationException("Registry key is not opened.");
            }

            // RegistryKey.GetValue returns null only for a missing name, so an existing
            // empty-string value still counts as present.
            return this.registryKey.GetValue(valueName) is not null;
        }

        private void CheckDisposed()
        {
            // Called first by every operation that touches the registry. GetSubKey and Name keep
            // working after disposal.
            if (disposedValue)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }
        }

        /// <summary>
        /// Runs its body once. It marks the object disposed even when no handle was ever opened,
        /// and a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    registryKey?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
    }
}
