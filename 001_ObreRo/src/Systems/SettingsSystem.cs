/*
 * Loads settings from an ObjectStorage named "Default" into the shared Settings.Instance on a
 * background thread. It then subscribes to the SaveSettings signal so that later signals write
 * Settings.Instance back to storage. InitializeAsync does its work once, and SaveAsync skips a
 * request while another save is running. Save can also be called directly, and it creates the
 * storage if initialization has not loaded it yet.
 */
using RedCorners.Components;
using RedCorners.Forms;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ObreRo.Systems
{
    public class SettingsSystem
    {
        private ObjectStorage<Settings> settings;
        bool isInitialized;

        private SettingsSystem()
        {
        }

        public static SettingsSystem Instance { get; private set; } = new SettingsSystem();

        public async Task InitializeAsync()
        {
            if(isInitialized)
                return;

            // Set before the load is awaited, so a second call returns at once, even before the
            // first load has finished.
            isInitialized = true;
            await Task.Run(() =>
            {
                settings = new ObjectStorage<Settings>("Default");
                Settings.Instance = settings.Data;

            });

            // Subscribed only after loading, so a save cannot run before Settings.Instance holds
            // the stored data.
            Signals.SaveSettings.Subscribe(this, async () => { await SaveAsync(); });
        }

        volatile bool isSaving;

        public async Task SaveAsync()
        {
            // Only one save can happen at a time
            if (isSaving)
                return;

            // A request arriving during a save is dropped rather than queued, so changes made
            // mid-save wait for the next save.
            isSaving = true;
            try
            {
                await Task.Run(() =>
                {
                    Save();
                });
            }
            finally
            {
                // Cleared even when Save throws, so a failed save does not block later ones.
                isSaving = false;
            }
        }

        public void Save()
        {
            // Creates the storage when Save runs before InitializeAsync has loaded it.
            if (settings == null)
                settings = new ObjectStorage<Settings>("Default");

            // The storage's data is replaced by the current shared instance before writing.
            settings.Data = Settings.Instance;
            settings.Save();
        }
    }
}
