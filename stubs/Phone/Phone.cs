// Stands in for the phone the app runs on: it starts the app as Android does from its manifest
// (the [Application] class, then the MainLauncher [Activity]: OnCreate, OnStart, OnResume) on its
// own main thread, pumps that thread's queue, takes the user's commands and prints the screen.
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Firebase.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Activity = Android.App.Activity;
using Application = Android.App.Application;

namespace StandIn
{
    /// <summary>
    /// The phone, for the console and for tests: Start() launches the app, Run(command) does one
    /// command of the README (screen | tap N | tap "text" | type N text[\n] | back | wait MS | quit |
    /// intent k=v ... | push k=v ... | token T | pick PATH) and returns what the phone printed since
    /// the last call, the screen last. One phone at a time in a process.
    /// </summary>
    public sealed partial class Phone : IDisposable
    {
        readonly Assembly app;
        readonly Capture output;
        readonly TextWriter console;
        readonly BlockingCollection<Action> inbox = new BlockingCollection<Action>();
        readonly List<Dialog> dialogs = new List<Dialog>();
        Thread thread;
        Activity activity;
        FirebaseMessagingService messaging;

        /// <param name="app">The app's assembly (default: ObreRo).</param>
        /// <param name="echo">Where to write the output as it comes (the console), besides returning it.</param>
        public Phone(Assembly app = null, TextWriter echo = null)
        {
            this.app = app ?? Assembly.Load("ObreRo");
            console = Console.Out;
            output = new Capture(echo);
            Console.SetOut(output);
            HttpWatch.Install();
        }

        public bool IsOff { get; private set; }

        /// <summary>Launches the app (launchExtras: key=value extras of its launch intent); returns the first screen.</summary>
        public string Start(params string[] launchExtras)
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "phone main" };
            thread.Start();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, a) => Show(new Dialog(a)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", (page, a) => Show(new Dialog(a)));
            return Call(() =>
            {
                var type = Types().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
                var application = type == null ? new Application() : (Application)(type.GetConstructor(new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }) is { } ctor
                    ? ctor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer })
                    : Activator.CreateInstance(type));
                application.OnCreate();
                Launch(Extras(new Intent(Intent.ActionMain), string.Join(" ", launchExtras)));
                Settle(quietMs: 300, busyQuietMs: 3000);
                PrintScreen();
            });
        }

        /// <summary>Does one command line; returns what the phone printed since the last call.</summary>
        public string Run(string commandLine) => Call(() => Execute(commandLine.Trim()));

        public string Screen() => Run("screen");

        /// <summary>Runs code on the phone's main thread (as the app's own code would), then lets it settle;
        /// what it prints comes with the next Run.</summary>
        public T OnMain<T>(Func<T> func)
        {
            T result = default;
            Call(() => { result = func(); Settle(); }, take: false);
            return result;
        }

        public void Dispose()
        {
            if (thread != null && !IsOff) Run("quit");
            inbox.CompleteAdding();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, "Xamarin.SendAlert");
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet");
            Console.SetOut(console);
        }

        void Execute(string line)
        {
            try { Command(line); }
            catch (Exception e) { Console.WriteLine("[phone] crash: " + e); }
            if (IsOff) return;
            Settle();
            PrintScreen();
        }

        void Command(string line)
        {
            var m = Regex.Match(line, @"^(\S*)\s*(.*)$");
            string command = m.Groups[1].Value, rest = m.Groups[2].Value;
            if (IsOff) { Console.WriteLine("[phone] off"); return; }
            if (command is "tap" or "type" or "back" && (activity.IsStopped || activity.IsFinishing))
            {
                // The user opens the app again from the launcher.
                if (activity.IsFinishing) Launch(new Intent(Intent.ActionMain));
                else activity.PerformRestart();
                Console.WriteLine("[phone] app opened from the launcher");
                command = "screen";
            }
            switch (command)
            {
                case "screen": case "": break;
                case "tap": Tap(rest); break;
                case "pull": Pull(); break;
                case "type":
                    var t = Regex.Match(rest, @"^(\d+)\s+(.*)$");
                    if (t.Success) TypeIn(int.Parse(t.Groups[1].Value), Unquote(t.Groups[2].Value));
                    else Console.WriteLine("[phone] usage: type N text");
                    break;
                case "back":
                    if (dialogs.Count > 0) dialogs[^1].Dismiss();
                    else activity.OnBackPressed();
                    break;
                case "wait":
                    var until = Environment.TickCount64 + (int.TryParse(rest, out var ms) ? ms : 1000);
                    while (Environment.TickCount64 < until) Pump(Math.Max(1, (int)(until - Environment.TickCount64)));
                    break;
                case "intent":
                    var intent = Extras(new Intent(Intent.ActionView), rest);
                    if (activity.IsFinishing) Launch(intent);
                    else activity.PerformNewIntent(intent);
                    break;
                case "push": Background(s => s.OnMessageReceived(new RemoteMessage(Pairs(rest)))); break;
                case "token":
                    FirebaseMessaging.Token = rest;
                    Background(s => s.OnNewToken(rest));
                    break;
                case "pick":
                    var file = rest == "" ? null : Path.GetFullPath(Unquote(rest));
                    Environment.SetEnvironmentVariable("PHONE_PICK", file);
                    Console.WriteLine("[phone] the next camera or gallery pick " + (file == null ? "is cancelled" : "gives " + file));
                    break;
                case "quit":
                    activity.PerformStop();
                    Settle();
                    IsOff = true;
                    Console.WriteLine("[phone] off");
                    return;
                default: Console.WriteLine("[phone] commands: screen | tap N | tap \"text\" | type N text[\\n] | pull | back | wait MS | quit | intent k=v ... | push k=v ... | token T | pick PATH"); break;
            }
        }

        void Launch(Intent intent)
        {
            var type = Types().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            activity = (Activity)Activator.CreateInstance(type);
            activity.PerformLaunch(intent);
        }

        /// <summary>Firebase calls its service on a background thread; the service is created once.</summary>
        void Background(Action<FirebaseMessagingService> call)
        {
            messaging ??= (FirebaseMessagingService)Activator.CreateInstance(Types().First(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)));
            try { Task.Run(() => call(messaging)).Wait(); }
            catch (AggregateException e) { Console.WriteLine("[phone] crash: " + e.InnerException); }
        }

        IEnumerable<Type> Types()
        {
            try { return app.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        static Intent Extras(Intent intent, string text)
        {
            foreach (var pair in Pairs(text)) intent.PutExtra(pair.Key, pair.Value);
            return intent;
        }

        static Dictionary<string, string> Pairs(string text) =>
            Regex.Matches(text, @"(\S+?)=(""[^""]*""|\S*)").ToDictionary(m => m.Groups[1].Value, m => Unquote(m.Groups[2].Value));

        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[^1] == '"' ? s[1..^1] : s;

        // The main thread: commands come in between the queue's messages.
        void Loop()
        {
            while (!inbox.IsCompleted)
            {
                if (inbox.TryTake(out var work)) work();
                else Pump(10);
            }
        }

        string Call(Action work, bool take = true)
        {
            using var done = new ManualResetEventSlim();
            Exception error = null;
            inbox.Add(() => { try { work(); } catch (Exception e) { error = e; } finally { done.Set(); } });
            done.Wait();
            if (error != null) Console.WriteLine("[phone] crash: " + error);
            return take ? output.Take() : null;
        }

        /// <summary>Runs the main thread's messages until it is idle: nothing queued for quietMs, no
        /// request on the network, and (for busyQuietMs) no async work of the app still going.</summary>
        void Settle(int quietMs = 80, int busyQuietMs = 800, int maxMs = 20000)
        {
            var clock = Stopwatch.StartNew();
            for (int round = 0; round < 5; round++)
            {
                long last = clock.ElapsedMilliseconds;
                while (clock.ElapsedMilliseconds < maxMs)
                {
                    if (Pump(5)) { last = clock.ElapsedMilliseconds; continue; }
                    var quiet = clock.ElapsedMilliseconds - last;
                    if (quiet < quietMs || (HttpWatch.InFlight > 0 && dialogs.Count == 0)) continue;
                    if (MainQueue.Current?.Operations > 0 && dialogs.Count == 0 && quiet < busyQuietMs) continue;
                    break;
                }
                if (!UpdateShown()) return;
            }
        }

        /// <summary>Runs one message of the main thread (waiting up to ms for one); an app crash is printed, not thrown.</summary>
        bool Pump(int ms)
        {
            var queue = MainQueue.Current;
            if (queue == null || queue.Thread != Thread.CurrentThread) { Thread.Sleep(ms); return false; }
            try { return queue.RunNext(ms); }
            catch (Exception e) { Console.WriteLine("[phone] crash: " + e); return true; }
        }

        void Show(Dialog dialog)
        {
            dialog.Closed = () => dialogs.Remove(dialog);
            dialogs.Add(dialog);
        }

        /// <summary>An alert or action sheet on the screen; its buttons answer it.</summary>
        sealed class Dialog
        {
            public readonly string Title, Message;
            public readonly string[] Buttons;
            readonly Action<int> answer;
            public Action Closed;

            public Dialog(AlertArguments a)
            {
                Title = a.Title;
                Message = a.Message;
                Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToArray();
                answer = i => a.SetResult(a.Accept != null && i == 0);
            }

            public Dialog(ActionSheetArguments a)
            {
                Title = a.Title;
                Buttons = new[] { a.Destruction }.Concat(a.Buttons ?? Enumerable.Empty<string>()).Append(a.Cancel).Where(b => b != null).ToArray();
                answer = i => a.SetResult(i < 0 ? a.Cancel : Buttons[i]);
            }

            public Dialog(Picker picker)
            {
                Title = picker.Title;
                Buttons = Enumerable.Range(0, picker.Items.Count).Select(i => picker.Items[i]).ToArray();
                answer = i => { if (i >= 0) picker.SelectedIndex = i; };
            }

            public void Answer(int i) { Closed(); answer(i); }
            public void Dismiss() => Answer(-1);
        }

        /// <summary>Console output kept for the caller (and echoed as it comes).</summary>
        sealed class Capture : TextWriter
        {
            readonly StringBuilder text = new StringBuilder();
            readonly TextWriter echo;
            public Capture(TextWriter echo) { this.echo = echo; }
            public override Encoding Encoding => Encoding.UTF8;
            public override void Write(char value) => Write(value.ToString());

            public override void Write(string value)
            {
                lock (text) text.Append(value);
                echo?.Write(value);
                echo?.Flush();
            }

            public string Take()
            {
                lock (text)
                {
                    var s = text.ToString();
                    text.Clear();
                    return s;
                }
            }
        }

        /// <summary>Counts HTTP requests on the way, from .NET's own diagnostics.</summary>
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            static int inFlight;
            static IDisposable subscription;
            public static int InFlight => Volatile.Read(ref inFlight);

            public static void Install() => subscription ??= DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this, (name, a, b) => true);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref inFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref inFlight);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
