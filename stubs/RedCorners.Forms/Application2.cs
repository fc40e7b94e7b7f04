// Stand-in for the RedCorners.Forms library: the application base class (start-up with a splash page, modal pages, alerts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RedCorners.Forms
{
    /// <summary>
    /// Its constructor runs InitializeSystems, shows GetSplashPage, runs every SplashTasks entry at
    /// once and, when all have ended, sets MainPage to GetFirstPage on the main thread. It also sends
    /// Appearing/Disappearing to the page on screen as MainPage, the modal stack and the navigation
    /// stack change (Xamarin.Forms ignores repeats, so a platform that sends them too does no harm).
    /// </summary>
    public class Application2 : Application
    {
        static Application2 running;
        Page shownPage;
        NavigationPage watchedNavigation;

        public List<Func<Task>> SplashTasks { get; } = new List<Func<Task>>();

        public Application2()
        {
            // A new instance replaces the previous one (the activity was recreated): that one cleans up.
            running?.CleanUp();
            running = this;
            ModalPushed += (s, e) => UpdateShownPage();
            ModalPopped += (s, e) => UpdateShownPage();
            InitializeSystems();
            var splash = GetSplashPage();
            if (splash != null)
                MainPage = splash;
            _ = ShowFirstPageAsync();
        }

        /// <summary>Where the app sets up its systems and adds its SplashTasks; the base has nothing to set up.</summary>
        public virtual void InitializeSystems() { }

        public virtual Page GetSplashPage() => null;

        public virtual Page GetFirstPage() => null;

        /// <summary>Undoes what the app set up when it started; called when a new instance replaces this one.</summary>
        protected virtual void CleanUp() { }

        async Task ShowFirstPageAsync()
        {
            try
            {
                await Task.WhenAll(SplashTasks.ToArray().Select(Start));
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            RunOnUI(() => MainPage = GetFirstPage());
        }

        static Task Start(Func<Task> task)
        {
            try { return task() ?? Task.CompletedTask; }
            catch (Exception ex) { return Task.FromException(ex); }
        }

        public void RunOnUI(Action action) => Device.BeginInvokeOnMainThread(action);

        public void ShowModalPage(Page page) => _ = ShowModalPageAsync(page);

        public Task ShowModalPageAsync(Page page) => OnUI(() => MainPage.Navigation.PushModalAsync(page));

        public void PopModal() => _ = OnUI(() =>
            MainPage.Navigation.ModalStack.Count > 0 ? MainPage.Navigation.PopModalAsync() : Task.CompletedTask);

        /// <summary>Shows the alert through the current page's DisplayAlert and returns at once.</summary>
        public void DisplayAlert(string title, string message, string cancel) => _ = DisplayAlertAsync(title, message, cancel);

        public Task DisplayAlertAsync(string title, string message, string cancel) =>
            OnUI(() => CurrentPage?.DisplayAlert(title, message, cancel) ?? Task.CompletedTask);

        public Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel) =>
            OnUI(() => CurrentPage?.DisplayAlert(title, message, accept, cancel) ?? Task.FromResult(false));

        /// <summary>The page on screen: the top modal page, else MainPage, inside its navigation page if any.</summary>
        Page CurrentPage
        {
            get
            {
                var page = MainPage?.Navigation.ModalStack.LastOrDefault() ?? MainPage;
                while (page is IPageContainer<Page> container && container.CurrentPage != null)
                    page = container.CurrentPage;
                return page;
            }
        }

        static Task OnUI(Func<Task> work) => OnUI(async () => { await work(); return true; });

        /// <summary>Runs the work on the main thread: at once when already there, else posted there.</summary>
        static Task<T> OnUI<T>(Func<Task<T>> work)
        {
            if (!UiThread.IsElsewhere)
                return work();
            var done = new TaskCompletionSource<T>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try { done.SetResult(await work()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName != nameof(MainPage))
                return;
            if (watchedNavigation != null)
            {
                watchedNavigation.Pushed -= OnNavigated;
                watchedNavigation.Popped -= OnNavigated;
                watchedNavigation.PoppedToRoot -= OnNavigated;
            }
            watchedNavigation = MainPage as NavigationPage;
            if (watchedNavigation != null)
            {
                watchedNavigation.Pushed += OnNavigated;
                watchedNavigation.Popped += OnNavigated;
                watchedNavigation.PoppedToRoot += OnNavigated;
            }
            UpdateShownPage();
        }

        void OnNavigated(object sender, NavigationEventArgs e) => UpdateShownPage();

        void UpdateShownPage()
        {
            var page = CurrentPage;
            if (page == shownPage)
                return;
            shownPage?.SendDisappearing();
            shownPage = page;
            page?.SendAppearing();
        }
    }
}
