// Stand-in for the RedCorners.Forms library: the view-model base class and its ManualUpdate attribute.
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RedCorners.Models;
using Xamarin.Forms;

namespace RedCorners.Forms
{
    /// <summary>Keeps UpdateProperties from raising PropertyChanged for the marked member.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public class ManualUpdateAttribute : Attribute { }

    public class BindableModel : INotifyPropertyChanged
    {
        static readonly ConcurrentDictionary<Type, string[]> updatableNames = new ConcurrentDictionary<Type, string[]>();

        TaskStatuses status;
        bool statusChanged, isBusy, isSideBarOpen;
        string errorText;
        Command showSideBarCommand, hideSideBarCommand, goBackCommand, refreshCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Setting it also sets IsBusy (true while work is under way) and the other state flags.</summary>
        public TaskStatuses Status
        {
            get => status;
            set
            {
                status = value;
                statusChanged = true;
                isBusy = IsWorking(value);
                foreach (var name in new[] { nameof(Status), nameof(IsBusy), nameof(IsIdle), nameof(IsFailed), nameof(IsFinished), nameof(IsFirstTime) })
                    RaisePropertyChanged(name);
            }
        }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
                RaisePropertyChanged(nameof(IsIdle));
            }
        }

        public bool IsIdle => !IsBusy;
        public bool IsFailed => status == TaskStatuses.Error || status == TaskStatuses.Failed || status == TaskStatuses.Failure;
        /// <summary>True once work has ended, whether it succeeded or failed.</summary>
        public bool IsFinished => status != TaskStatuses.Inited && !IsWorking(status);
        /// <summary>True until Status is first set.</summary>
        public bool IsFirstTime => !statusChanged;

        public string ErrorText
        {
            get => errorText;
            set => SetProperty(ref errorText, value);
        }

        /// <summary>Opening the side bar refreshes the model's bindings (callers set what it shows just before).</summary>
        public bool IsSideBarOpen
        {
            get => isSideBarOpen;
            set
            {
                if (SetProperty(ref isSideBarOpen, value) && value)
                    UpdateProperties();
            }
        }

        [ManualUpdate]
        public Command ShowSideBarCommand => showSideBarCommand ??= new Command(() => IsSideBarOpen = true);

        [ManualUpdate]
        public Command HideSideBarCommand => hideSideBarCommand ??= new Command(() => IsSideBarOpen = false);

        /// <summary>Runs OnBack, whose default closes the screen this model is shown on.</summary>
        [ManualUpdate]
        public virtual Command GoBackCommand => goBackCommand ??= new Command(() => OnBack());

        [ManualUpdate]
        public Command RefreshCommand => refreshCommand ??= new Command(Refresh);

        /// <summary>True when the model's screen is a modal page; false when it was pushed on the navigation page.</summary>
        public virtual bool IsModal { get; set; } = true;

        static bool IsWorking(TaskStatuses s) =>
            s == TaskStatuses.Busy || s == TaskStatuses.Working || s == TaskStatuses.Running || s == TaskStatuses.Loading ||
            s == TaskStatuses.Fetching || s == TaskStatuses.Processing || s == TaskStatuses.Waiting;

        /// <summary>Starts RefreshAsync without waiting; a failure is logged.</summary>
        public virtual void Refresh() => _ = RunRefreshAsync();

        async Task RunRefreshAsync()
        {
            try { await RefreshAsync(); }
            catch (Exception ex) { ex.Log(); }
        }

        /// <summary>The base raises every updatable property, so bindings see the refreshed values.</summary>
        public virtual Task RefreshAsync()
        {
            UpdateProperties();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The back button (hardware back and GoBackCommand) lands here; true means handled. The base
        /// closes the model's screen: it pops the top modal page, or the navigation page's top page
        /// when IsModal is false, and reports handled.
        /// </summary>
        public virtual bool OnBack()
        {
            var navigation = Application.Current?.MainPage?.Navigation;
            if (navigation == null)
                return true;
            if (IsModal)
            {
                if (navigation.ModalStack.Count > 0)
                    _ = navigation.PopModalAsync();
            }
            else if (navigation.NavigationStack.Count > 1)
                _ = navigation.PopAsync();
            return true;
        }

        /// <summary>Called when a page showing this model appears.</summary>
        public virtual void OnStart() { }

        /// <summary>Called when that page disappears.</summary>
        public virtual void OnStop() { }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
                return false;
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>Raised on the main thread: when called from another thread it is posted there.</summary>
        public void RaisePropertyChanged(string propertyName)
        {
            var args = new PropertyChangedEventArgs(propertyName);
            if (UiThread.IsElsewhere)
                Device.BeginInvokeOnMainThread(() => PropertyChanged?.Invoke(this, args));
            else
                PropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Raises PropertyChanged for every public property of the model that is not marked
        /// [ManualUpdate] (for a hidden property, the most derived declaration decides).
        /// </summary>
        public void UpdateProperties(bool force = true)
        {
            foreach (var name in updatableNames.GetOrAdd(GetType(), FindUpdatableNames))
                RaisePropertyChanged(name);
        }

        static string[] FindUpdatableNames(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name)
                .Select(g => g.OrderByDescending(p => Depth(p.DeclaringType)).First())
                .Where(p => !Attribute.IsDefined(p, typeof(ManualUpdateAttribute), true))
                .Select(p => p.Name)
                .ToArray();

        static int Depth(Type t)
        {
            int depth = 0;
            for (; t != null; t = t.BaseType) depth++;
            return depth;
        }
    }

    static class UiThread
    {
        /// <summary>True when the platform's main thread exists and the caller is not on it.</summary>
        public static bool IsElsewhere
        {
            get
            {
                try { return Device.IsInvokeRequired; }
                catch (Exception) { return false; }   // no platform yet (Forms.Init not run)
            }
        }
    }
}
