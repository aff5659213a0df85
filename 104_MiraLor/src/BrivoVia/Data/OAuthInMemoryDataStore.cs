/*
 * Implements the Google APIs IDataStore by keeping values in a private in-memory dictionary, so
 * stored values last only as long as the instance. Each entry is keyed by the pair of the string
 * key and the type argument T, so the same key stored under two types gives two separate entries.
 * Each method does its work synchronously and returns an already completed task. Any exception is
 * placed on that task instead of being thrown.
 */
using Google.Apis.Util.Store;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.BrivoVia.Data
{
    [Serializable]
    internal class OAuthInMemoryDataStore : IDataStore
    {
        public Task ClearAsync()
        {
            var tcs = new TaskCompletionSource<object>();

            try
            {
                _values.Clear();
                tcs.SetResult(null);
            }
            catch (Exception e)
            {
                tcs.SetException(e);
            }

            return tcs.Task;
        }

        public Task DeleteAsync<T>(string key)
        {
            var tcs = new TaskCompletionSource<bool>();

            try
            {
                // The task completes with whether an entry was removed, but callers receive it
                // only as a plain Task.
                tcs.SetResult(_values.Remove(CreateKey<T>(key)));
            }
            catch (Exception e)
            {
                tcs.SetException(e);
            }

            return tcs.Task;
        }

        public Task<T> GetAsync<T>(string key)
        {
            var tcs = new TaskCompletionSource<T>();

            try
            {
                object storedValue = null;
                if (_values.TryGetValue(CreateKey<T>(key), out storedValue))
                {
                    if (storedValue is T)
                    {
                        tcs.SetResult((T)storedValue);
                    }
                    else
                    {
                        // Reached when the stored value is null, because null never passes the is
                        // check; Convert.ChangeType then returns null for reference types and
                        // throws for value types, which faults the task.
                        tcs.SetResult((T)Convert.ChangeType(storedValue, typeof(T)));
                    }
                }
                else
                {
                    // A missing key is not an error: the task completes with default(T), for
                    // example null or 0.
                    tcs.SetResult(default(T));
                }
            }
            catch (Exception e)
            {
                tcs.SetException(e);
            }

            return tcs.Task;
        }

        public Task StoreAsync<T>(string key, T value)
        {
            var tcs = new TaskCompletionSource<object>();

            try
            {
                // The indexer replaces any value already stored under the key.
                _values[CreateKey<T>(key)] = value;
                tcs.SetResult(null);
            }
            catch (Exception e)
            {
                tcs.SetException(e);
            }

            return tcs.Task;
        }

        private readonly Dictionary<Tuple<string, Type>, object> _values =
            new Dictionary<Tuple<string, Type>, object>();

        private Tuple<string, Type> CreateKey<T>(string key)
        {
            return new Tuple<string, Type>(key, typeof(T));
        }
    }
}
