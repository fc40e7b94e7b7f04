// Stand-in for Rg.Plugins.Popup's popup navigation: the one popup stack of the app (the phone
// shows its top element above everything), the INavigation extensions that change it, and the
// Android entry points Popup.Init and Popup.SendBackPressed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page);
        Task PopAsync();
        Task PopAllAsync();
        Task RemovePageAsync(PopupPage page);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation : IPopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> _stack = new List<PopupPage>();

        /// <summary>Open popups, bottom first; the last one is on top.</summary>
        public IReadOnlyList<PopupPage> PopupStack => _stack.ToArray();

        public Task PushAsync(PopupPage page)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            lock (_stack)
            {
                if (_stack.Contains(page))
                    throw new InvalidOperationException("The popup page is already open.");
                _stack.Add(page);
            }
            // Parented to the application, so its resources and implicit styles reach the popup.
            page.Parent = Application.Current;
            var main = Application.Current?.MainPage;
            if (main != null && main.Width > 0 && main.Height > 0)
                page.Layout(main.Bounds);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync()
        {
            PopupPage top;
            lock (_stack)
            {
                if (_stack.Count == 0)
                    throw new InvalidOperationException("No popup is open.");
                top = _stack[_stack.Count - 1];
            }
            return RemovePageAsync(top);
        }

        public Task PopAllAsync()
        {
            PopupPage[] pages;
            lock (_stack)
                pages = _stack.ToArray();
            for (int i = pages.Length - 1; i >= 0; i--)
                RemovePageAsync(pages[i]);
            return Task.CompletedTask;
        }

        public Task RemovePageAsync(PopupPage page)
        {
            lock (_stack)
            {
                if (!_stack.Remove(page))
                    return Task.CompletedTask;
            }
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page) =>
            PopupNavigation.Instance.PushAsync(page);

        public static Task PopPopupAsync(this INavigation navigation) =>
            PopupNavigation.Instance.PopAsync();

        public static Task PopAllPopupAsync(this INavigation navigation) =>
            PopupNavigation.Instance.PopAllAsync();
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>Hooks popups into the activity; here the stack needs no platform set-up.</summary>
        public static void Init(global::Android.App.Activity activity)
        {
        }

        /// <summary>
        /// The back button: closes the top popup when one is open and returns true; otherwise
        /// runs the activity's own back action and returns false.
        /// </summary>
        public static bool SendBackPressed(Action backAction = null)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (stack.Count > 0)
            {
                PopupNavigation.Instance.RemovePageAsync(stack[stack.Count - 1]);
                return true;
            }
            backAction?.Invoke();
            return false;
        }
    }
}
