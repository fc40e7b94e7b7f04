// Stand-in for the RedCorners.Forms library: its systems (notch, log, maps), extension methods and object storage.
using System;
using System.IO;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace RedCorners.Forms.Systems
{
    public class NotchSystem
    {
        public static NotchSystem Instance { get; } = new NotchSystem();

        /// <summary>Space added where views ask to keep clear of the notch (FixTopPadding, FixBottomPadding).</summary>
        public Thickness ExtraPadding { get; set; }
    }

    public class LogSystem
    {
        public static LogSystem Instance { get; } = new LogSystem();

        /// <summary>Writes the line to the console.</summary>
        public void Log(string message) => Console.WriteLine("[log] " + message);
    }
}

namespace RedCorners.Forms
{
    /// <summary>Google Maps set-up on Android. This phone draws no maps, so there is nothing to set up.</summary>
    public static class GoogleMapsSystem
    {
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle) { }
    }

    public static class Extensions
    {
        /// <summary>Writes the exception to the log; never throws, so it is safe in catch blocks.</summary>
        public static void Log(this Exception exception)
        {
            try { Systems.LogSystem.Instance.Log(exception?.ToString()); }
            catch (Exception) { }
        }

        static readonly object signalSender = new object();

        static string Key(Enum signal) => "RedCorners.Signal." + signal.GetType().FullName + "." + signal;

        /// <summary>Runs the handler whenever the signal is raised, for as long as the subscriber lives.</summary>
        public static void Subscribe(this Enum signal, object subscriber, Action handler) =>
            MessagingCenter.Subscribe<object>(subscriber, Key(signal), _ => handler());

        /// <summary>Raises the signal: every subscribed handler runs.</summary>
        public static void Signal(this Enum signal) => MessagingCenter.Send(signalSender, Key(signal));
    }
}

namespace RedCorners.Forms.GoogleMaps { internal static class Namespace { } }

namespace RedCorners.Components.ObjectStorage { internal static class Namespace { } }

namespace RedCorners.Components
{
    /// <summary>
    /// A T kept as JSON in the file ObjectStorage/&lt;T&gt;.&lt;key&gt;.json under the app's data folder
    /// (Xamarin.Essentials' FileSystem.AppDataDirectory). The constructor loads it (a new T when no
    /// file exists or it cannot be read); Save writes Data back.
    /// </summary>
    public class ObjectStorage<T> where T : new()
    {
        static readonly object FileLock = new object();
        readonly string path;

        public ObjectStorage(string key)
        {
            path = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "ObjectStorage", typeof(T).FullName + "." + key + ".json");
            Data = Load();
        }

        public T Data { get; set; }

        T Load()
        {
            try
            {
                lock (FileLock)
                    if (File.Exists(path))
                        return JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) ?? new T();
            }
            catch (Exception ex)
            {
                RedCorners.Forms.Extensions.Log(ex);
            }
            return new T();
        }

        public void Save()
        {
            lock (FileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var temp = path + ".tmp";
                File.WriteAllText(temp, JsonConvert.SerializeObject(Data, Formatting.Indented));
                File.Move(temp, path, true);
            }
        }
    }
}
