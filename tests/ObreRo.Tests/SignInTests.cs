/*
 * Drives the app's sign-in flows end to end through AppSession's text commands (screen, tap, type,
 * wait) against an in-process API server. Helpers start a fresh session and reach the login page,
 * type into fields found by placeholder in the screen dump, pull the six-digit codes the server
 * recorded as sent, and read or change the server's State under a lock. Each test then checks the
 * result twice: in the screen text, and through the app's own singletons read on the main thread.
 * The Collection attribute makes xUnit run these tests one at a time with the other phone tests,
 * since they all share App.Instance and Settings.Instance.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ApiServer;
using Microsoft.Extensions.DependencyInjection;
using ObreRo.ViewModels;
using Xunit;

namespace ObreRo.Tests
{
    /// <summary>Issue 9: sign in, register, confirm e-mail, reset password, sign out, switch server.</summary>
    [Collection(PhoneCollection.Name)]
    public class SignInTests
    {
        const string JanesPhone = "+1 212-555-0142";

        /// <summary>Types into the nth entry showing that placeholder (as "type N text" with its number).</summary>
        static string Type(AppSession app, string placeholder, string text, int nth = 0) => app.Run(
            $"type {Regex.Matches(app.Run("screen"), $@"(\d+) (?:entry|editor) ""{Regex.Escape(placeholder)}""")[nth].Groups[1].Value} {text}");

        /// <summary>
        /// A fresh install, then the first-run page's button once the splash is gone. Each launch on a
        /// real phone is a new process; here the app's settings and data singletons of an earlier
        /// session in this process (sign-in, first start) are dropped first.
        /// </summary>
        static async Task<AppSession> StartAndTap(string button)
        {
            // Polls the screen dump up to 40 times, 250 ms apart (about ten seconds), for the
            // button's quoted text. It taps afterwards whether or not the button appeared.
            var app = await AppSession.StartAsync();
            for (int i = 0; i < 40 && !app.Run("screen").Contains($"\"{button}\""); i++)
                app.Run("wait 250");
            app.Run($"tap \"{button}\"");
            return app;
        }

        static async Task<AppSession> SignedInFromWelcome()
        {
            var app = await StartAndTap("Log in");
            // The fixed user name and password here must match an account the test server knows.
            LogIn(app, "jane", "Volunteer1!");
            return app;
        }

        /// <summary>From the login page: Log In with Username, then the user name and password.</summary>
        static string LogIn(AppSession app, string user, string password)
        {
            // Each field is looked up again in the current screen dump, so the login page must be
            // showing when this is called.
            app.Run("tap \"Log In with Username\"");
            Type(app, "Username", user);
            Type(app, "Password", password);
            return app.Run("tap \"Log In\"");
        }

        /// <summary>
        /// Takes the first run of six digits in the last message the server recorded for that
        /// number or address. Regex.Match gives an empty string when there is none.
        /// </summary>
        static string Code(AppSession app, string to) => Regex.Match(Server.LastMessageTo(app.Server, to), @"\d{6}").Value;

        /// <summary>A six-digit code that is not the one sent.</summary>
        static string WrongCode(string code) => code == "000000" ? "111111" : "000000";

        /// <summary>
        /// Locks the State instance while read runs and returns read's result. This keeps the read
        /// from interleaving with any other code that locks the same object.
        /// </summary>
        static T OnServer<T>(AppSession app, System.Func<State, T> read)
        {
            var state = app.Server.Services.GetRequiredService<State>();
            lock (state)
                return read(state);
        }

        /// <summary>
        /// Casts the binding context of the top modal page. It throws if no modal page is open or
        /// the top one is not the login page; callers run it through OnMain.
        /// </summary>
        static LoginViewModel Top() => (LoginViewModel)App.Instance.MainPage.Navigation.ModalStack[^1].BindingContext;

        static LoginViewModel Login(AppSession app) => app.OnMain(Top);

        /// <summary>Opens the login page on a tab that no screen leads to.</summary>
        static string OpenLogin(AppSession app, LoginViewModel.Tabs tab)
        {
            // Shows the login page and sets its tab in one main-thread step. The screen dump
            // returned afterwards reflects that tab.
            app.OnMain(() =>
            {
                App.Instance.ShowLoginPage();
                return Top().Tab = tab;
            });
            return app.Run("screen");
        }

        /// <summary>
        /// The app counts as signed in only if it reports a login and no modal page is left open
        /// over the main page.
        /// </summary>
        static bool SignedIn(AppSession app) => app.OnMain(() => App.Instance.IsLoggedIn && App.Instance.MainPage.Navigation.ModalStack.Count == 0);

        [Fact]
        public async Task TextedCodeSignsInAndTheProfileTabShowsTheMember()
        {
            await using var app = await StartAndTap("Log in");
            Type(app, "Phone Number", JanesPhone);
            app.Run("tap \"Send Code\"");
            // The code box has an empty placeholder, so the empty string selects it.
            Type(app, "", Code(app, JanesPhone));
            app.Run("tap \"Log In\"");
            app.Run("tap \"More\"");
            var profile = app.Run("tap \"Profile\"");
            Assert.True(SignedIn(app));
            Assert.Contains("Jane Rivera", profile);
            Assert.Contains("Leo Rivera", profile);
        }

        [Fact]
        public async Task TextedCodeRefusesAnEmptyNumberAndShowsNotFoundForAnUnknownOne()
        {
            await using var app = await StartAndTap("Log in");
            // An empty number raises an alert, and the alert has to be dismissed before the next
            // entry can be typed.
            Assert.Contains("Please enter your phone number.", app.Run("tap \"Send Code\""));
            app.Run("tap \"OK\"");
            Type(app, "Phone Number", "+1 555-000-1234");
            Assert.Contains("didn't find an account with that number", app.Run("tap \"Send Code\""));
            Assert.Equal(LoginViewModel.Tabs.NumberNotFound, Login(app).Tab);
        }

        [Fact]
        public async Task PasswordShowsAccountNotFoundWhenWrongAndSignsInWhenRight()
        {
            await using var app = await StartAndTap("Skip for now");
            app.Run("tap \"Log In or Create Account\"");
            // Facebook answers the phone's log-in as cancelled: the attempt ends with its alert.
            app.OnMain(() => { Top().SignInWithFacebookCommand.Execute(null); return 0; });
            Assert.Contains("Failed to sign in with facebook. User cancelled the Facebook authentication", app.Run("wait 500"));
            app.Run("tap \"OK\"");
            Assert.Contains("didn't find an account with that username", LogIn(app, "jane", "wrong-one"));
            Type(app, "Password", "Volunteer1!");
            app.Run("tap \"Log In\"");
            Assert.True(SignedIn(app));
        }

        [Fact]
        public async Task TokenCallShowsAccountNotFoundWhenWrongAndSignsInWhenRight()
        {
            await using var app = await StartAndTap("Skip for now");
            // No screen leads to this tab, so the test sets it on the view model directly.
            OpenLogin(app, LoginViewModel.Tabs.UserPass2); // the password tab of the token call
            Type(app, "Username", "sam");
            Type(app, "Password", "wrong-one");
            Assert.Contains("didn't find an account with that username", app.Run("tap \"Log In\""));
            Type(app, "Password", "Volunteer2!");
            app.Run("tap \"Log In\"");
            Assert.True(SignedIn(app));
            // The saved authorization carries the user name of the account that signed in.
            Assert.Equal("sam", app.OnMain(() => Settings.Instance.Authorization.UserName));
        }

        [Fact]
        public async Task RegisterCreatesTheAccountSavesInterestsAndMemberInfoThenConfirmsTheEmail()
        {
            await using var app = await StartAndTap("Register");
            // Fills every Register field by placeholder. The first Password entry gets the
            // password here.
            foreach (var (field, text) in new[] { ("First Name", "Ana"), ("Last Name", "Lopez"), ("Phone Number", "+1 917-555-0100"),
                ("Your Email", "ana@example.org"), ("Username", "ana"), ("Password", "Secret12!") })
                Type(app, field, text);
            // The second entry with the Password placeholder (nth 1) is the confirmation field.
            Type(app, "Password", "Secret12!", 1);
            app.Run("tap \"checkcircleview\"");
            Assert.Contains("Answer some questions", app.Run("tap \"Create Account\""));
            Type(app, "", "Luis Lopez, 917-555-0101");
            app.Run("tap \"T-shirt size\"");
            app.Run("tap \"M\"");
            app.Run("tap \"Environment\"");
            app.Run("tap \"Cleanups\"");
            app.Run("tap \"Done\"");
            app.Run("tap \"Save info\"");
            Assert.True(SignedIn(app));
            // The server must hold exactly one tag for the new account, and that tag's id must be
            // 102.
            Assert.Equal(102, OnServer(app, s => s.Account("ana").Tags.Single().TagId));
            // The free-text answer typed on the member-info page is stored among the account's
            // answers.
            Assert.Contains(OnServer(app, s => s.Account("ana").Answers.Values.ToList()), a => a.Value == "Luis Lopez, 917-555-0101");

            // Signing in again before the address is confirmed asks for the e-mailed code.
            app.Run("tap \"More\"");
            app.Run("tap \"Profile\"");
            app.Run("tap \"Log Out\"");
            app.Run("tap \"Log In or Create Account\"");
            // Until the address is confirmed, logging in with the username leads to the code
            // screen instead of signing in.
            Assert.Contains("Enter the confirmation code we sent to your email.", LogIn(app, "ana", "Secret12!"));
            var code = Code(app, "ana@example.org");
            // WrongCode never equals the sent code, so this attempt is always refused.
            Type(app, "", WrongCode(code));
            Assert.Contains("The confirmation code is not valid or has expired.", app.Run("tap \"Continue\""));
            app.Run("tap \"OK\"");
            Type(app, "", code);
            Assert.Contains("Email Confirmed Successfully", app.Run("tap \"Continue\""));
            app.Run("tap \"OK\"");
            // After confirmation, the password has to be typed again before Log In signs in.
            Type(app, "Password", "Secret12!");
            app.Run("tap \"Log In\"");
            Assert.True(SignedIn(app));
            Assert.True(OnServer(app, s => s.Account("ana").EmailConfirmed));
        }

        [Fact]
        public async Task ResetPasswordRefusesAWrongCodeThenTheNewPasswordSignsIn()
        {
            await using var app = await StartAndTap("Log in");
            app.Run("tap \"Log In with Username\"");
            app.Run("tap \"Forgot Your Password?\"");
            // The reset flow's fields all have empty placeholders, so each is found by "" and, for
            // the repeat field, nth 1.
            Type(app, "", "priya.shah@example.org");
            app.Run("tap \"Send Confirmation Code\"");
            var code = Code(app, "priya.shah@example.org");
            Type(app, "", WrongCode(code));
            Assert.Contains("The code is not valid or has expired.", app.Run("tap \"Continue\""));
            app.Run("tap \"OK\"");
            Type(app, "", code);
            app.Run("tap \"Continue\"");
            Type(app, "", "Fresh12!");
            Type(app, "", "Fresh12!", 1);
            app.Run("tap \"Finish and Login\"");
            // Finishing the reset signs in directly. The following log-in with the new password
            // must also end signed in.
            Assert.True(SignedIn(app));
            app.Run("tap \"Log in\"");
            LogIn(app, "priya", "Fresh12!");
            Assert.True(SignedIn(app));
        }

        [Fact]
        public async Task LogOutClearsTheTokenUnregistersTheDeviceAndRebuildsHome()
        {
            await using var app = await SignedInFromWelcome();
            // Signing in registers exactly one device with the server, and logging out must leave
            // none.
            Assert.Single(OnServer(app, s => s.Account("jane").Devices.ToList()));
            app.Run("tap \"More\"");
            app.Run("tap \"Profile\"");
            var home = app.Run("tap \"Log Out\"");
            Assert.Contains("Log In or Create Account", home);
            Assert.DoesNotContain("Leo Rivera", home);
            // Logging out clears the stored authorization, not just the screen.
            Assert.Null(app.OnMain(() => Settings.Instance.Authorization));
            Assert.Empty(OnServer(app, s => s.Account("jane").Devices));
        }

        [Fact]
        public async Task A401SignsOutWithTheAppsAlert()
        {
            await using var app = await SignedInFromWelcome();
            // With every token removed, the next authorized request from the app is refused by the
            // server.
            OnServer(app, s => { s.Tokens.Clear(); return 0; }); // the sign-in expired on the server
            app.Run("tap \"More\"");
            app.Run("tap \"Profile\"");
            // The wait gives the refused profile request time to come back and raise the alert.
            Assert.Contains("You have been signed out, please sign in again.", app.Run("wait 500"));
            Assert.Contains("Log In or Create Account", app.Run("tap \"OK\""));
            // Both the login flag and the API client's authorization must be cleared after the
            // refusal.
            Assert.True(app.OnMain(() => !App.Instance.IsLoggedIn && App.Instance.Client.Authorization == null));
        }

        [Fact]
        public async Task FiveTapsOnTheLogoSwitchToQaAndEndTheApp()
        {
            await using var app = await StartAndTap("Log in");
            // The first four taps on the logo show nothing; only the fifth asks about switching
            // server.
            for (int i = 0; i < 4; i++)
                app.Run("tap \"loginsubimage\"");
            Assert.Contains("switch to the QA server?", app.Run("tap \"loginsubimage\""));
            Assert.Contains("The app will now exit", app.Run("tap \"Yes\""));
            // Ending the app shows up as exception text in the dump. The setting read afterwards
            // shows the production flag was turned off before the exit.
            Assert.Contains("System.Exception: Server switch to QA", app.Run("tap \"OK\""));
            Assert.False(app.OnMain(() => Settings.Instance.UseProductionServer));
        }
    }
}
