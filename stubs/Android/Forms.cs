// Stands in for Xamarin.Forms.Platform.Android's start-up: Forms.Init installs the platform services
// (a main-thread queue with a SynchronizationContext that the phone pumps, timers, a ticker for
// animations, the assemblies DependencyService and the renderer registrar scan), Device.Info and the
// system styles; FormsAppCompatActivity hosts the Xamarin.Forms Application through the activity's
// lifecycle and back button.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        internal static Activity Activity;
        public static bool IsInitialized { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            Activity = activity;
            var queue = MainQueue.Install();
            // The app's referenced assemblies are loaded, as in an APK, so their [assembly: Dependency]s are seen.
            foreach (var name in activity.GetType().Assembly.GetReferencedAssemblies())
                try { Assembly.Load(name); } catch (IOException) { }
            Device.PlatformServices = new PhonePlatformServices(queue);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }

    public static class FormsMaterial
    {
        /// <summary>Material look is the renderers' business; the phone draws none, so nothing to set up.</summary>
        public static void Init(Activity activity, Bundle bundle) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The main thread's message queue. Whoever called Forms.Init pumps it (RunNext).</summary>
    public sealed class MainQueue : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback Callback, object State)> items = new Queue<(SendOrPostCallback, object)>();
        int operations;

        MainQueue() { Thread = Thread.CurrentThread; }

        public static MainQueue Current { get; private set; }
        public Thread Thread { get; }
        /// <summary>Async void methods started on the main thread and not finished yet.</summary>
        public int Operations => Volatile.Read(ref operations);
        public int Count { get { lock (items) return items.Count; } }

        internal static MainQueue Install()
        {
            Current = new MainQueue();
            SetSynchronizationContext(Current);
            return Current;
        }

        /// <summary>Runs on the main thread later, or now when there is no platform yet.</summary>
        internal static void Later(Action action)
        {
            if (Current == null) action();
            else Current.Post(action);
        }

        public void Post(Action action) => Post(_ => action(), null);

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (items)
            {
                items.Enqueue((d, state));
                Monitor.PulseAll(items);
            }
        }

        /// <summary>Runs d on the main thread and waits for it. A queue left from an earlier Forms.Init in this
        /// process (an app captured it) has no thread any more: its Send runs on the current main thread.</summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Current != null && Current != this) { Current.Send(d, state); return; }
            if (Thread.CurrentThread == Thread) { d(state); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Throw(error);
        }

        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>Runs the next posted item, waiting up to timeoutMs for one; false if none came.</summary>
        public bool RunNext(int timeoutMs = 0)
        {
            (SendOrPostCallback Callback, object State) item;
            lock (items)
            {
                var until = Environment.TickCount64 + timeoutMs;
                while (items.Count == 0)
                {
                    var left = until - Environment.TickCount64;
                    if (left <= 0 || !Monitor.Wait(items, (int)left)) if (items.Count == 0) return false;
                }
                item = items.Dequeue();
            }
            SetSynchronizationContext(this);
            item.Callback(item.State);
            return true;
        }
    }

    sealed class PhonePlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly MainQueue queue;
        readonly HashSet<Timer> timers = new HashSet<Timer>();

        public PhonePlatformServices(MainQueue queue) { this.queue = queue; }

        public bool IsInvokeRequired => Thread.CurrentThread != queue.Thread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode == AndroidX.AppCompat.App.AppCompatDelegate.ModeNightYes ? OSAppTheme.Dark : OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => queue.Post(action);
        public Ticker CreateTicker() => new PhoneTicker(queue);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>Android's text sizes in dp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24,
            NamedSize.Subtitle => 16, _ => 14,
        };

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneStorage();
        public void OpenUriAction(Uri uri) => Console.WriteLine("[phone] open " + uri);
        public void QuitApplication() => Forms.Activity?.Finish();

        /// <summary>No native views measure here: a line of text 8 dp a character, 20 dp high.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? "";
            var size = new Size(Math.Min(widthConstraint, Math.Max(20, text.Length * 8)), 20 * Math.Max(1, Math.Ceiling(text.Length * 8 / Math.Max(1, widthConstraint))));
            return new SizeRequest(size);
        }

        /// <summary>Calls back on the main thread after each interval while the callback answers true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => queue.Post(() =>
            {
                bool again = false;
                try { again = callback(); }
                finally
                {
                    if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else lock (timers) { timers.Remove(timer); timer.Dispose(); }
                }
            }));
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>Animation frames every 16 ms on the main thread while animations run.</summary>
    sealed class PhoneTicker : Ticker
    {
        readonly MainQueue queue;
        Timer timer;
        public PhoneTicker(MainQueue queue) { this.queue = queue; }
        protected override void EnableTimer() => timer ??= new Timer(_ => queue.Post(() => SendSignals()), null, 16, 16);
        protected override void DisableTimer() { timer?.Dispose(); timer = null; }
    }

    /// <summary>The app's private storage: the phone's data folder (PHONE_DATA, default .phone).</summary>
    sealed class PhoneStorage : IIsolatedStorageFile
    {
        internal static string Root => Path.GetFullPath(Environment.GetEnvironmentVariable("PHONE_DATA") is { Length: > 0 } d ? d : ".phone");
        static string Full(string path) => Path.Combine(Root, "files", path);

        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>A portrait phone: 1080 x 2340 pixels at 2.75 pixels a dp.</summary>
    sealed class PhoneDeviceInfo : DeviceInfo
    {
        public PhoneDeviceInfo() { CurrentOrientation = DeviceOrientation.Portrait; }
        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2340 / ScalingFactor);
        public override double ScalingFactor => 2.75;
    }

    /// <summary>Device.Styles, with Android's text sizes.</summary>
    sealed class PhoneSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            void Add(string key, double size) => dictionary[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return dictionary;
        }
    }

    public class FormsAppCompatActivity : Activity
    {
        Application application;
        bool started;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application == null) return;
            if (started) application.SendResume();
            else application.SendStart();
            started = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        /// <summary>Back goes to the top modal page, else the main page; what they leave unhandled
        /// pops the modal, else finishes the activity.</summary>
        public override void OnBackPressed()
        {
            var main = application?.MainPage;
            if (main != null)
            {
                var modals = main.Navigation.ModalStack;
                if (modals.Count > 0)
                {
                    if (!modals[modals.Count - 1].SendBackButtonPressed()) main.Navigation.PopModalAsync();
                    return;
                }
                if (main.SendBackButtonPressed()) return;
            }
            base.OnBackPressed();
        }
    }
}
