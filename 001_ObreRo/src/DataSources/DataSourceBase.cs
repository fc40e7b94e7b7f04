/*
 * Caches one value of type T in memory and as a JSON file in the app's cache directory. Each
 * subclass sets fetchFunction and fileName in its constructor. GetAsync prefers a fresh fetch and
 * falls back to the memory copy or the file when the fetch returns null. A successful fetch
 * replaces the memory copy and rewrites the file after a half-second delay. mySaveLock and the
 * isLocked flag coordinate file writes, deletes and loads, and an operation that finds the flag
 * set skips its file work.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;
using Xamarin.Essentials;

namespace ObreRo.DataSources
{
    public abstract class DataSourceBase<T>
        where T : class
    {
        /// <summary>
        /// A null result means no fresh data and triggers the fallback to the saved value; an
        /// exception from it reaches the caller with no fallback.
        /// </summary>
        protected Func<Task<T>> fetchFunction;
        protected string fileName;
        private object mySaveLock = new object();
        /// <summary>
        /// The in-memory copy, where null means not loaded. Clear resets it but keeps the file, so
        /// the next local read loads it again from disk.
        /// </summary>
        private T local;
        /// <summary>
        /// Set by the first successful fetch and never reset, not even by Clear.
        /// </summary>
        private bool hasRemote;
        private volatile bool isLocked;
        private string GetPath()
        {
            return System.IO.Path.Combine(FileSystem.CacheDirectory, fileName);
        }

        public void Clear()
        {
            local = null;
        }

        /// <summary>
        /// The session cache is used only after at least one successful fetch in this process and
        /// while local is not null; in every other case a fetch is made.
        /// </summary>
        public async Task<T> GetAsync(bool useSessionCache = false)
        {
            if (useSessionCache && local != null && hasRemote)
            {
                return local;
            }

            var remote = await GetRemoteAsync();

            if (remote == null)
            {
                remote = await GetLocalAsync();
            }

            return remote;
        }

        public async Task<T> GetLocalAsync()
        {
            if (local == null)
            {
                await LoadAsync();
            }
            return local;
        }

        /// <summary>
        /// Blocking version of GetLocalAsync for callers that cannot await.
        /// </summary>
        public T GetLocal()
        {
            if (local == null)
            {
                Load();
            }
            return local;
        }

        /// <summary>
        /// Example: the fetch returns a value, hasRemote becomes true, local is replaced, and the
        /// call returns only after the 500 ms wait and the file write.
        /// </summary>
        public async Task<T> GetRemoteAsync()
        {
            var remote = await fetchFunction();
            if (remote == null)
            {
                return await GetLocalAsync();
            }

            hasRemote = true;
            local = remote;
            await SaveAsync();
            return local;
        }

        /// <summary>
        /// Deletes only the file and leaves local in place; if another file operation has the flag
        /// set, it returns without deleting.
        /// </summary>
        public void ClearSaved()
        {
            lock (mySaveLock)
            {
                if (isLocked)
                    return;
                isLocked = true;

                try
                {
                    var path = GetPath();
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                finally
                {
                    isLocked = false;
                }
            }
        }
        private async Task SaveAsync()
        {
            // wait half a second to lump multiple saves together
            await Task.Delay(500);

           lock (mySaveLock)
           {
                if (isLocked)
                    return;
                isLocked = true;

                try
                {
                    // The old file is deleted before writing, so when local is null the method
                    // just removes the file.
                    var path = GetPath();
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    if (local != null)
                    {
                        var json = JsonConvert.SerializeObject(local);
                        File.WriteAllText(path, json);
                    }
                }
                finally
                {
                    isLocked = false;
                }
            }
        }

        /// <summary>
        /// Without a file, local stays null. Malformed JSON makes JsonConvert throw to the caller.
        /// A save or ClearSaved already writing is waited for; isLocked then makes a concurrent
        /// save or ClearSaved return without touching the file.
        /// </summary>
        private async Task LoadAsync()
        {
            // Only setting the flag happens under the lock; the file read itself runs outside it.
            lock (mySaveLock) isLocked = true;

            try
            {
                // A value already in memory skips the disk read.
                if (local != null)
                {
                    return;
                }

                var path = GetPath();
                if (File.Exists(path))
                {
                    var json = await File.ReadAllTextAsync(path);
                    local = JsonConvert.DeserializeObject<T>(json);
                }
            }
            finally
            {
                isLocked = false;
            }
        }
        private void Load()
        {
            lock (mySaveLock) isLocked = true;

            try
            {
                if (local != null)
                {
                    return;
                }

                var path = GetPath();
                if (File.Exists(path))
                {
                    var json = File.ReadAllText(path);
                    local = JsonConvert.DeserializeObject<T>(json);
                }
            }
            finally
            {
                isLocked = false;
            }
        }
    }
}
