using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ion.Sdk.Framework
{
    /// <summary>
    /// Runs a load delegate once, on first access, and then hands back the fields it filled.
    /// Until then flags stand in for values that are known without loading.
    /// </summary>
    internal sealed class Lazy
    {
        private readonly Action loadAll;
        private readonly Func<Task> loadAllAsync;
        private readonly object sync = new object();
        private readonly Dictionary<string, object> flags = new Dictionary<string, object>();

        public Lazy(Action loadAllDelegate, Func<Task> loadAllAsyncDelegate)
        {
            loadAll = loadAllDelegate;
            loadAllAsync = loadAllAsyncDelegate;
        }

        public bool IsValueLoaded { get; private set; }

        /// <summary>
        /// Loads once; a call made while the load runs (from the load itself) returns at once.
        /// </summary>
        public void LoadAll()
        {
            if (IsValueLoaded)
                return;
            lock (sync)
            {
                if (IsValueLoaded)
                    return;
                IsValueLoaded = true;
                try
                {
                    loadAll();
                }
                catch
                {
                    IsValueLoaded = false;
                    throw;
                }
            }
        }

        public async Task LoadAllAsync()
        {
            if (IsValueLoaded)
                return;
            IsValueLoaded = true;
            try
            {
                await loadAllAsync();
            }
            catch
            {
                IsValueLoaded = false;
                throw;
            }
        }

        public T Get<T>(T value)
        {
            LoadAll();
            return value;
        }

        public async Task<T> GetAsync<T>(T value)
        {
            await LoadAllAsync();
            return value;
        }

        public Lazy SetFlag(string name, object value)
        {
            flags[name] = value;
            return this;
        }

        public T GetFlag<T>(string name)
        {
            return flags.TryGetValue(name, out var value) ? (T)value : default;
        }
    }
}
