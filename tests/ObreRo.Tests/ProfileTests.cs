/*
 * Drives the profile area on the phone and checks both the screen and, through a second ApiClient
 * signed in as the same member, what the server stored. Screen keeps only the last screen dump in
 * a command's output. N finds the element number on the last line containing a given text, and At
 * applies N to a fresh screen dump. These numbers feed the "tap" and "type" commands.
 * SignedInAsync gets past the Lifeplan that signing in opens and ends on the Profile tab, and
 * Photo puts a packaged image in a temp file for "pick". Two tests stop the server partway through
 * to check that saving fails without a crash.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ObreRo.ViewModels;
using OneAtATime.Common;
using RalviRix.Mobile.Api.Client;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Account;
using RedCorners.Components;
using Xunit;

namespace ObreRo.Tests
{
    /// <summary>
    /// Profile, profile edit, family members, interests, Lifeplan, About and account deletion, on the
    /// phone against the API server stand-in. Jane's Lifeplan is incomplete, so signing in lands on it.
    /// </summary>
    [Collection(PhoneCollection.Name)]
    public class ProfileTests
    {
        [Fact]
        public async Task ProfileTabAsksForSignInThenShowsTheProfile()
        {
            await using var app = await AppSession.StartOnMainAsync();
            app.Run("tap \"More\"");
            // Profile needs a signed-in member, so tapping it while signed out opens the login
            // choices first.
            Assert.Contains("Log In with Username", app.Run("tap \"Profile\""));
            app.Run("tap \"Log In with Username\"");
            app.Run("type 5 jane");
            app.Run("type 7 Volunteer1!");
            Assert.Contains("Life Plan", app.Run("tap \"Log In\"")); // the post-sign-in check: the Lifeplan is incomplete
            // Cancel and then times leave the Lifeplan that signing in opened, the same steps
            // SignedInAsync uses.
            app.Run("tap \"Cancel\"");
            app.Run("tap \"times\"");
            var profile = ShowProfile(app);
            foreach (var shown in new[] { "Jane Rivera", "jane.rivera@example.org", "+1 212-555-0142", "media/jane.png", "Leo Rivera" })
                Assert.Contains(shown, profile);
            var edit = Screen(app.Run("tap \"Edit Profile\""));
            Assert.Contains("Tree Planting, Gardening", edit); // interests
            // The picker is found by its line on the edit screen. Tapping it lists its options,
            // including the passport answer.
            Assert.Contains("button \"I currently have a passport\"", app.Run($"tap {N(edit, "picker")}"));
        }

        [Fact]
        public async Task ProfileEditSavesFieldsPhotoAndMemberInfo()
        {
            await using var app = await SignedInAsync();
            var edit = Screen(app.Run("tap \"Edit Profile\""));
            // N locates the field that shows the current first name, and typing into it replaces
            // that value.
            app.Run($"type {N(edit, "\"Jane\"")} Janet");
            app.Run($"type {N(edit, "editor")} To give back");
            // "pick" queues the temp photo, so choosing the gallery after UPLOAD returns that
            // file.
            app.Run("pick " + Photo());
            app.Run("tap \"UPLOAD\"");
            app.Run("tap \"Choose from Gallery\"");
            Assert.Contains("Janet Rivera", app.Run("tap \"Save\""));
            // A separate client reads the profile and member info, so the checks are against the
            // server's copy.
            var jane = await ClientAsync(app);
            var saved = await jane.GetProfileAsync();
            Assert.Equal("Janet", saved.FirstName);
            Assert.EndsWith("profile.png", saved.PhotoUrl);
            Assert.Equal("To give back", (await jane.GetMemberInfo()).Questions.Single(q => q.QuestionId == 3).Value);
            await app.Server.StopAsync(); // the member info no longer loads
            // Edit and then Save with the server stopped must show the could-not-be-saved message
            // and no crash line.
            var failed = app.Run("tap \"Edit Profile\"") + app.Run("tap \"Save\"");
            Assert.DoesNotContain("[phone] crash", failed);
            Assert.Contains("could not be saved.", failed);
        }

        [Fact]
        public async Task AnEmptyRequiredAnswerIsRefusedByTheQuestionnaireBeforeSending()
        {
            await using var app = await SignedInAsync();
            var edit = Screen(app.Run("tap \"Edit Profile\""));
            // The answer field sits right after its label, hence +1. Typing "" empties the
            // required answer.
            app.Run($"type {N(edit, "Emergency contact") + 1} \"\"");
            var refused = app.Run("tap \"Save\"");
            Assert.Contains("Please fill out the required fields.", refused);
            Assert.Contains("This field is required.", app.Run("wait 4000")); // under the toast
            var answer = (await (await ClientAsync(app)).GetMemberInfo()).Questions.Single(q => q.QuestionId == 2).Value;
            // The server still holds the earlier answer, which shows the refusal happened in the
            // app before anything was sent.
            Assert.Equal("Carlos Rivera, 212-555-0199", answer);
        }

        [Fact]
        public async Task FamilyMembersAddedAndRemovedShowInProfileAndRegistration()
        {
            await using var app = await SignedInAsync();
            app.Run("tap \"Add Family Members\"");
            var form = Screen(app.Run("screen"));
            // Each input is the element right after its label, hence +1 on each lookup.
            app.Run($"type {N(form, "First Name*") + 1} Mia");
            app.Run($"type {N(form, "Last Name*") + 1} Rivera");
            app.Run($"type {N(form, "Email*") + 1} mia@example.org");
            // The date field is tapped to open its picker, then the date is typed into it.
            app.Run($"tap {N(form, "MM / DD / YYYY")}");
            app.Run($"type {N(form, "MM / DD / YYYY")} 2016-05-02");
            Assert.Contains("Success! You have added Mia to your family.", app.Run($"tap {N(form, "bigbuttonview \"Add Family Member\"")}"));
            var profile = Screen(app.Run("tap \"Finish\""));
            Assert.Contains("Mia Rivera", profile);
            // The element after the existing member's name is tapped to remove them. The screen
            // returned afterwards must no longer list that member.
            Assert.DoesNotContain("Leo Rivera", Screen(app.Run($"tap {N(profile, "Leo Rivera") + 1}")));
            // The server must keep only the newly added member.
            Assert.Equal(new[] { "Mia" }, (await (await ClientAsync(app)).GetProfileAsync()).FamilyMembers.Select(m => m.FirstName));
            // Opening the registration for opportunity 2 checks that the family change reaches the
            // list of who can serve.
            app.Run("intent notificationType=Default opportunityId=2");
            var users = app.Run("tap \"Register\"");
            Assert.Contains("Mia Rivera", users);
            Assert.DoesNotContain("Leo Rivera", users);
        }

        [Fact]
        public async Task PickedInterestsAreSavedAndShownInTheProfile()
        {
            await using var app = await AppSession.StartOnMainAsync();
            app.SignIn();
            app.Run("tap \"Hunger & Food\"");
            app.Run("tap \"Meal Delivery\"");
            app.Run("tap \"Done\"");
            app.Run("tap \"Save\"");
            // Tag 202 must be among the tags saved on the server.
            Assert.Contains(202, (await (await ClientAsync(app)).GetProfileAsync()).Tags.Select(t => t.TagId));
            app.Run("tap \"times\"");
            var edit = Screen(ShowProfile(app, "tap \"Edit Profile\""));
            // The regex requires the category label to be followed directly by the tag's label,
            // with only the element number in between.
            Assert.Matches(@"label ""Hunger & Food""\s+\d+ label ""Meal Delivery""", edit);
        }

        [Fact]
        public async Task LifeplanQuestionnaireFromTheHomePromptIsSavedAndSummarized()
        {
            await using var app = await AppSession.StartOnMainAsync();
            app.SignIn();
            app.Run("tap \"Cancel\"");
            // The home prompt must show the plan as 50% completed before the questionnaire is
            // opened from it.
            Assert.Contains("50% completed", app.Run("tap \"times\""));
            app.Run("tap \"Complete Life Plan\"");
            // At rereads the screen before each lookup, so every element number comes from the
            // screen as it is at that moment.
            app.Run($"type {At(app, "editor")} To give back");
            app.Run("tap \"E-mail\"");
            app.Run($"tap {At(app, "label \"M\"")}");
            app.Run("tap \"L\"");
            app.Run("tap \"Cooking\"");
            app.Run($"tap {At(app, "picker")}");
            app.Run("tap \"I currently have a passport\"");
            app.Run($"tap {At(app, "Date of Birth:") + 1}");
            app.Run($"type {At(app, "Date of Birth:") + 1} 1986-03-14");
            app.Run("pick " + Photo());
            // The element two after the Background check label is tapped; "Pick a File" then takes
            // the photo queued by "pick".
            app.Run($"tap {At(app, "Background check") + 2}");
            var summary = app.Run("tap \"Pick a File\"") + app.Run("tap \"Save\"");
            // The summary shows each question's label followed by its answer, so the regex fixes
            // their order.
            Assert.Matches(@"Preferred contact method""\s+\d+ label ""E-mail""\s+\d+ label ""Skills you can share""\s+\d+ label ""First aid, Cooking, Spanish""", summary);
            Assert.Contains("label \"I currently have a passport\"", summary);
            Assert.Contains("label \"03 / 14 / 1986\"", summary);
            var answers = (await (await ClientAsync(app)).GetMemberInfo()).Questions.ToDictionary(q => q.QuestionId, q => q.Value);
            // Question ids 3, 4, 5 and 8 must hold the typed text, the size, the contact method
            // and the file name.
            Assert.Equal(("To give back", "L", "E-mail", "profile.jpg"), (answers[3], answers[4], answers[5], answers[8]));
            await app.Server.StopAsync(); // the member info no longer loads
            app.Run("tap \"times\"");
            app.Run("tap \"More\"");
            // Opening, cancelling and editing the Lifeplan again with the server down must not
            // produce a crash line.
            var edit = app.Run("tap \"Lifeplan\"") + app.Run("tap \"Edit\"") + app.Run("tap \"Cancel\"") + app.Run("tap \"Edit\"") + app.Run("tap \"Save\"");
            Assert.DoesNotContain("[phone] crash", edit);
        }

        [Fact]
        public async Task QuestionnaireAnswersAreKeptInSettingsBetweenRuns()
        {
            await using var app = await AppSession.StartOnMainAsync();
            app.SignIn();
            // Types into the last editor on the screen shown after signing in.
            app.Run($"type {N(Screen(app.Run("screen")), "editor")} To give back");
            var questionnaire = app.OnMain(() => App.Instance.ViewModel.Lifeplan.MemberInfo.Questionnaire);
            await app.OnMain(() => questionnaire.NextPageAsync()); // keeps every answer in Settings
            new ObjectStorage<Settings>("Default") { Data = Settings.Instance }.Save(); // as SettingsSystem saves them
            Settings.Instance = new ObjectStorage<Settings>("Default").Data; // as the next run loads them
            // A new view model starts with no value. Only LoadFromSettings brings back the answer
            // kept by NextPageAsync.
            var fresh = new QuestionnaireViewModel(questionnaire.Model, questionnaire.UserId).Questions.OfType<QuestionTextViewModel>().Single(q => q.Model.QuestionId == 3);
            Assert.Null(fresh.Value);
            fresh.LoadFromSettings();
            Assert.Equal("To give back", fresh.Value);
            var file = new QuestionnaireViewModel(questionnaire.Model, questionnaire.UserId).Questions.OfType<QuestionFileViewModel>().Single();
            file.LoadFromSettings(); // kept above with no file picked
            // A file question kept in Settings without a file must not count as answered.
            Assert.False(file.HasResponse);
            // Setting Model again after construction must not add pages or questions on top of the
            // ones the constructor built.
            var reloaded = new QuestionnaireViewModel(questionnaire.Model, questionnaire.UserId) { Model = questionnaire.Model };
            Assert.Equal((questionnaire.Pages.Count, questionnaire.Questions.Count), (reloaded.Pages.Count, reloaded.Questions.Count));
        }

        [Fact]
        public async Task AboutTabShowsTheTextAndVideoAndHandsTheUrlToThePhone()
        {
            await using var app = await AppSession.StartOnMainAsync();
            app.Run("tap \"More\"");
            var about = app.Run("tap \"About\"");
            // The About page shows AppConfig's text and its video as a web view, and the link tap
            // hands AppConfig.AboutUrl to the phone.
            Assert.Contains(AppConfig.AboutText, about);
            Assert.Contains("web " + AppConfig.AboutVideoUrl, about);
            Assert.Contains("[phone] open " + AppConfig.AboutUrl, app.Run("tap \"Brightfield\""));
        }

        [Fact]
        public async Task DeletingTheAccountAfterConfirmingSignsOut()
        {
            await using var app = await SignedInAsync();
            // The confirmation page warns that deletion cannot be undone and offers no OK button.
            var confirm = Screen(app.Run("tap \"Delete Account\""));
            Assert.Contains("This action CANNOT BE UNDONE.", confirm);
            Assert.DoesNotContain("bigbuttonview \"OK\"", confirm);
            // The last line holding the big "Delete Account" button is the confirm button on this
            // page.
            var deleted = app.Run($"tap {N(confirm, "bigbuttonview \"Delete Account\"")}");
            Assert.Contains("[dialog] Delete profile", deleted);
            Assert.Contains("Log in to see upcoming opportunities", deleted);
            // After deletion the stored authorization is cleared, and a new login with the old
            // credentials must not succeed.
            Assert.Null(Settings.Instance.Authorization);
            Assert.NotEqual(LoginResult.Success, (await new ApiClient(app.Url, "1") { Log = _ => { } }.SECCLoginAsync(new LoginDTO { UserName = "jane", Password = "Volunteer1!" })).Result);
        }

        /// <summary>Jane signed in, past the Lifeplan she lands on, on the Profile tab.</summary>
        static async Task<AppSession> SignedInAsync()
        {
            var app = await AppSession.StartOnMainAsync();
            app.SignIn();
            // Cancel and times leave the Lifeplan that signing in lands on.
            app.Run("tap \"Cancel\"");
            app.Run("tap \"times\"");
            ShowProfile(app);
            return app;
        }

        /// <summary>
        /// Opens Profile through More, then runs the given command, which by default only dumps the
        /// screen.
        /// </summary>
        static string ShowProfile(AppSession app, string then = "screen")
        {
            app.Run("tap \"More\"");
            app.Run("tap \"Profile\"");
            return app.Run(then);
        }

        /// <summary>
        /// A separate client signed in as the same member, used to read what the server stored.
        /// </summary>
        static async Task<ApiClient> ClientAsync(AppSession app)
        {
            var client = new ApiClient(app.Url, "1") { Log = _ => { } };
            await client.SECCLoginAsync(new LoginDTO { UserName = "jane", Password = "Volunteer1!" });
            return client;
        }

        static string Photo()
        {
            // Copies the app's tab icon into the temp folder as profile.png, overwriting any
            // earlier copy, so "pick" has a real file.
            var path = Path.Combine(Path.GetTempPath(), "profile.png");
            File.Copy(Path.Combine(System.AppContext.BaseDirectory, "Resources", "drawable", "tabprofile.png"), path, true);
            return path;
        }

        /// <summary>The number of the element showing the text on the phone's screen now.</summary>
        static int At(AppSession app, string text) => N(Screen(app.Run("screen")), text);

        /// <summary>The last screen of the phone's output.</summary>
        static string Screen(string output) => output.Substring(output.LastIndexOf("== "));

        /// <summary>The number of the last element on the screen whose line holds the text.</summary>
        static int N(string screen, string text) =>
            int.Parse(Regex.Matches(screen, @"^\s*(\d+) .*" + Regex.Escape(text), RegexOptions.Multiline).Last().Groups[1].Value);
    }
}
