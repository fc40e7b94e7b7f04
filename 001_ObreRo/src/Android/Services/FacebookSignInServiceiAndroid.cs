/*
 * Turns the event-based Facebook login into one awaitable result. SignInAsync creates a pending
 * completion source, subscribes to the shared FacebookAndroid events and starts the login.
 * Whichever of OnSignIn or OnFail fires first unsubscribes, completes the task and clears the
 * source, so a later call starts a new login.
 */
using OneAtATime.Common;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(ObreRo.Android.Services.FacebookSignInServiceiAndroid))]

namespace ObreRo.Android.Services
{
    public class FacebookSignInServiceiAndroid : IFacebookSignInService
    {
        TaskCompletionSource<FacebookLoginResult> taskComplectionSource;

        public FacebookSignInServiceiAndroid()
        {
        }

        public Task<FacebookLoginResult> SignInAsync()
        {
            // While a login is pending, repeat calls get the same task instead of starting a
            // second login.
            if (taskComplectionSource != null)
                return taskComplectionSource.Task;

            taskComplectionSource = new TaskCompletionSource<FacebookLoginResult>();
            // Handlers are attached before Login so that an early result is not missed.
            HookEvents();
            FacebookAndroid.Instance.Login();
            return taskComplectionSource.Task;
        }

        public void SignOut()
        {
            FacebookAndroid.Instance.Logout();
        }

        void HookEvents()
        {
            var facebook = FacebookAndroid.Instance;
            facebook.OnSignIn += OnSignIn;
            facebook.OnFail += OnFail;
        }

        void UnhookEvents()
        {
            var facebook = FacebookAndroid.Instance;
            facebook.OnSignIn -= OnSignIn;
            facebook.OnFail -= OnFail;
        }
        private void OnSignIn(FacebookAccount account)
        {
            UnhookEvents();
            if (taskComplectionSource != null)
            {
                taskComplectionSource.TrySetResult(FacebookLoginResult.SuccessResult(account));
                taskComplectionSource = null;
            }
        }

        private void OnFail(string message)
        {
            UnhookEvents();
            if (taskComplectionSource != null)
            {
                // Failures complete the task with an error result rather than faulting it, so
                // awaiting callers get no exception.
                taskComplectionSource.TrySetResult(FacebookLoginResult.ErrorResult(message));
                taskComplectionSource = null;
            }
        }
    }
}
