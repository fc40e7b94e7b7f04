// Stands in for AndroidX.Work (WorkManager) and AndroidX.AppCompat.App.AppCompatDelegate: work is
// run in the background by creating the worker with its input data and calling DoWork, and unique
// work names follow their ExistingWorkPolicy.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace AndroidX.AppCompat.App
{
    public static class AppCompatDelegate
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;
        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }
}

namespace AndroidX.Work
{
    public class Data : Java.Lang.Object
    {
        readonly Dictionary<string, object> values;
        Data(Dictionary<string, object> values) { this.values = values; }

        public int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public string[] GetStringArray(string key) => values.TryGetValue(key, out var v) && v is string[] a ? (string[])a.Clone() : null;

        public class Builder : Java.Lang.Object
        {
            readonly Dictionary<string, object> values = new Dictionary<string, object>();
            public Builder PutString(string key, string value) { values[key] = value; return this; }
            public Builder PutInt(string key, int value) { values[key] = value; return this; }
            public Builder PutStringArray(string key, string[] value) { values[key] = value?.Clone(); return this; }
            public Data Build() => new Data(new Dictionary<string, object>(values));
        }
    }

    public enum ExistingWorkPolicy { Replace = 0, Keep = 1, Append = 2 }

    public class OneTimeWorkRequest : Java.Lang.Object
    {
        internal Type WorkerType;
        internal Data InputData;
        internal readonly List<string> Tags = new List<string>();

        public class Builder : Java.Lang.Object
        {
            readonly OneTimeWorkRequest request = new OneTimeWorkRequest();
            public Builder(Type workerType) { request.WorkerType = workerType; }
            public Builder AddTag(string tag) { request.Tags.Add(tag); return this; }
            public Builder SetInputData(Data data) { request.InputData = data; return this; }
            public OneTimeWorkRequest Build() => request;
        }
    }

    public class WorkerParameters : Java.Lang.Object
    {
        internal WorkerParameters(Data inputData) { InputData = inputData; }
        public Data InputData { get; }
    }

    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context context, WorkerParameters workerParams) { ApplicationContext = context; }
        public Context ApplicationContext { get; }

        public abstract class Result : Java.Lang.Object
        {
            public class Success : Result { }
            public class Failure : Result { }
            public class Retry : Result { }
        }
    }

    public abstract class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams) { }
        public abstract Result DoWork();
    }

    public class WorkContinuation : Java.Lang.Object
    {
        readonly WorkManager manager;
        readonly string name;
        readonly ExistingWorkPolicy policy;
        readonly OneTimeWorkRequest request;

        internal WorkContinuation(WorkManager manager, string name, ExistingWorkPolicy policy, OneTimeWorkRequest request)
        {
            this.manager = manager;
            this.name = name;
            this.policy = policy;
            this.request = request;
        }

        public void Enqueue() => manager.EnqueueUnique(name, policy, request);
    }

    public class WorkManager : Java.Lang.Object
    {
        readonly Dictionary<string, System.Threading.Tasks.Task> unique = new Dictionary<string, System.Threading.Tasks.Task>();

        public static WorkManager Instance { get; } = new WorkManager();

        public WorkContinuation BeginUniqueWork(string uniqueWorkName, ExistingWorkPolicy policy, OneTimeWorkRequest work) =>
            new WorkContinuation(this, uniqueWorkName, policy, work);

        /// <summary>Keep drops the request while work of that name is pending or running; Append runs it
        /// after that work; Replace runs it now (work already running is not stopped here).</summary>
        internal void EnqueueUnique(string name, ExistingWorkPolicy policy, OneTimeWorkRequest request)
        {
            lock (unique)
            {
                unique.TryGetValue(name, out var current);
                var busy = current != null && !current.IsCompleted;
                if (busy && policy == ExistingWorkPolicy.Keep) return;
                unique[name] = busy && policy == ExistingWorkPolicy.Append
                    ? current.ContinueWith(_ => Run(request))
                    : System.Threading.Tasks.Task.Run(() => Run(request));
            }
        }

        static void Run(OneTimeWorkRequest request)
        {
            try
            {
                var worker = (Worker)Activator.CreateInstance(request.WorkerType, Application.Context, new WorkerParameters(request.InputData));
                // The result is ignored in this stub: Retry never runs the work again, and Failure
                // does not fail appended work, unlike WorkManager.
                worker.DoWork();
            }
            catch (Exception e)
            {
                Console.WriteLine("[phone] work " + request.WorkerType.Name + " failed: " + (e.InnerException ?? e));
            }
        }
    }
}
