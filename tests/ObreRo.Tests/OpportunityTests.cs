/*
 * Runs the opportunity screens end to end on the phone: details opened from a notification intent,
 * registering while signed out and for family members, changing and cancelling registrations and
 * slots, the context-menu cancel, and check-in. Actions are phone commands ("tap", "type",
 * "intent") or calls on the main thread. Until repeatedly waits and rereads the screen until a
 * condition holds, because each step starts fetches that finish later. Results are checked twice:
 * in the screen text and in the server's State through its Reg lookup.
 */
using System.Linq;
using System.Threading.Tasks;
using ObreRo.ViewModels;
using Xunit;

namespace ObreRo.Tests
{
    /// <summary>Opportunity details, registering, my registrations and check-in, as the phone runs them.</summary>
    [Collection(PhoneCollection.Name)]
    public class OpportunityTests
    {
        /// <summary>
        /// Reads the server's State from its service provider, so assertions see what the server
        /// stored rather than what the app shows.
        /// </summary>
        static ApiServer.State State(AppSession app) => (ApiServer.State)app.Server.Services.GetService(typeof(ApiServer.State));

        /// <summary>Opens an opportunity's details as a notification tap does, until they show text.</summary>
        static string Open(AppSession app, int id, string text)
        {
            // The intent looks like a Default notification carrying the opportunity id, which
            // opens that opportunity's details page.
            app.Run($"intent notificationType=Default opportunityId={id}");
            // Polls because the details fill in only after their fetch returns. The last screen is
            // returned even if the text never shows up.
            return Until(app, s => s.Contains(text));
        }

        /// <summary>Lets the app run until the screen shows what is asked (the fetches it starts have come back), at most 10 s.</summary>
        static string Until(AppSession app, System.Func<string, bool> shows)
        {
            // One wait runs before the loop and up to 20 more inside it, so a condition that never
            // turns true still returns the last screen after 21 waits of 500 ms.
            var screen = app.Run("wait 500");
            for (int i = 0; i < 20 && !shows(screen); i++)
                screen = app.Run("wait 500");
            return screen;
        }

        /// <summary>
        /// Asserting on Until's result means a timeout fails with the last screen text in the
        /// failure message.
        /// </summary>
        static void Shows(AppSession app, string text) => Assert.Contains(text, Until(app, s => s.Contains(text)));

        [Fact]
        public async Task DetailsShowTheOpportunityAndHandItsDataToThePhone()
        {
            await using var app = await AppSession.StartOnMainAsync();
            // Waiting for the Website link means the contact links are on screen before the taps
            // below.
            var details = Open(app, 7, "Website");
            Assert.Contains("Hospital Welcome Desk", details);
            Assert.Contains("Greet patients and visitors", details);
            Assert.Contains("A flu shot", details);
            // Each contact action is not carried out here. The phone prints a "[phone]" line
            // naming what it was asked to do, and the test matches that line.
            Assert.Contains("[phone] dial +1 212-555-0170", app.Run("tap \"Call\""));
            Assert.Contains("[phone] open mailto:volunteers@hudsonhealth.example.org", app.Run("tap \"Email\""));
            Assert.Contains("[phone] open https://hudsonhealth.example.org/volunteer", app.Run("tap \"Website\""));
            Assert.Contains("[phone] open google.navigation:q=40.8404,-73.9419", app.Run("tap \"Get Directions\""));
            Assert.Contains("[phone] share text " + app.Url + "share/opportunities/7", app.Run("tap \"Share\""));
            Assert.Contains("See Opportunity Details", app.Run("tap \"bigdots\"")); // the context menu
            Assert.Contains("[phone] clipboard Hudson Health, 5141 Broadway", app.Run("tap \"Copy Address\""));
            app.Run("tap \"OK\"");
            Assert.Contains("label \"Career Paths\"", Open(app, 8, "Join Opportunity")); // a meeting's name
            Assert.Contains("[phone] open https://meet.brightminds.example.org/mentoring", app.Run("tap \"Join Opportunity\""));
            // This opportunity registers through an outside site, so Register opens a link instead
            // of the in-app form.
            Open(app, 6, "Register");
            Assert.Contains("[phone] open https://homes-together.example.org/build-weekend", app.Run("tap \"Register\""));
        }

        [Fact]
        public async Task RegisteringSignedOutSignsInFirstThenTheServerHoldsTheRegistration()
        {
            await using var app = await AppSession.StartOnMainAsync();
            Open(app, 1, "Register");
            // Signed out, Register first brings up the login page. After logging in, the flow
            // carries on to the registration form.
            Assert.Contains("Log In with Username", app.Run("tap \"Register\""));
            app.Run("tap \"Log In with Username\"");
            // "type" takes an element number and then text; here it fills the user name field and
            // then the password field of the login screen.
            app.Run("type 5 dana");
            app.Run("type 7 Volunteer3!");
            app.Run("tap \"Log In\"");
            // The required question is marked with an asterisk. Answering it with L lets Next move
            // on to the confirmation.
            Shows(app, "T-shirt size *");
            app.Run("tap \"T-shirt size\"");
            app.Run("tap \"L\"");
            Assert.Contains("Confirm your registration", app.Run("tap \"Next\""));
            app.Run("tap \"Submit\"");
            Shows(app, "Success! You are registered for Riverside Park Tree Planting.");
            // The success page shows the member's photo, served by the same server.
            Assert.Contains("image " + app.Url + "media/dana.png", app.Run("screen"));
            // The server must hold L as the only option answered for form question 201 on the new
            // registration.
            Assert.Equal("L", State(app).Reg(1, 5).OpportunityAnswers.Answers.Single(a => a.FormQuestionId == 201).Options.Single());
        }

        [Fact]
        public async Task RegisteringFamilyAddsAMemberFromTheSidebarAndRefusesAMissingRequiredAnswer()
        {
            await using var app = await AppSession.StartOnMainAsync();
            app.SignIn();
            Open(app, 1, "Register");
            app.Run("tap \"Register\"");
            Shows(app, "Who will be serving at this opportunity?");
            app.Run("tap \"Add a Family Member\"");
            // The add form is filled by element number. The birthday field is tapped to open its
            // picker before the date is typed.
            app.Run("type 22 Mia");
            app.Run("type 24 Rivera");
            app.Run("type 26 mia@example.org");
            app.Run("tap 28"); // the birthday picker
            app.Run("type 28 2016-05-01");
            app.Run("tap 30");
            Shows(app, "Success! You have added Mia to your family.");
            app.Run("tap \"Finish\"");
            app.Run("tap \"Next\""); // Leo, preselected: jane is registered already
            // The second Next meets a required answer left empty, so the app refuses it and
            // nothing reaches the server, as the Reg check below confirms.
            var refused = app.Run("tap \"Next\"");
            Assert.Contains("Please fill out the required fields.", refused);
            Assert.Contains("This field is required.", refused);
            Assert.Null(State(app).Reg(1, 2));
            app.Run("tap \"OK\"");
            app.Run("tap \"x\"");
            Open(app, 2, "Register");
            app.Run("tap \"Register\"");
            Shows(app, "Who will be serving at this opportunity?");
            app.Run("tap \"Jane Rivera (Me)\""); // only Leo, second in the list, serves
            app.Run("tap \"Leo Rivera\"");
            app.Run("tap \"Next\"");
            app.Run("tap \"Next\"");
            // Edit must show the member's own date choice with its tick.
            Assert.Matches("tick\\s+\\d+ label \"I want to serve every time.\"", app.Run("tap \"Edit\"")); // Leo's own dates
        }

        [Fact]
        public async Task MyRegistrationsCancelASlotChangeTheSlotsAndCancelTheRegistration()
        {
            await using var app = await AppSession.StartOnMainAsync();
            app.SignIn("sam", "Volunteer2!");
            Assert.Contains("Two tons of food sorted", Open(app, 2, "Register For More")); // its stories too
            // reg is the server's own registration object, so the assertions below see the changes
            // the app makes to it.
            var reg = State(app).Reg(2, 4);
            var loaded = false; // a view that hooks Loaded after making a registration's view model
            app.OnMain(() =>
            {
                var r = ((OpportunityViewModel)((Xamarin.Forms.ContentPage)App.Instance.MainPage.Navigation.ModalStack[^1]).Content.BindingContext).MyRegistrations.Registrations[0];
                // A second view model built from the same model and parent must raise Loaded even
                // though the handler is added after construction. loaded is checked right after
                // OnMain, with no wait.
                new OpportunityRegistrationViewModel(r.Model, r.Parent).Loaded += (s, e) => loaded = true;
                return 0;
            });
            Assert.True(loaded);
            app.Run("tap \"Cancel\""); // the first upcoming slot, FB-1
            app.Run("tap \"Yes\"");
            // Polls until exactly one upcoming slot row remains after the cancel.
            Until(app, s => Slots(s) == 1);
            app.Run("tap \"Register For More\"");
            app.OnMain(() => ((OpportunityRegisterViewModel)App.Instance.MainPage.Navigation.ModalStack[^1].BindingContext)
                .SelectedUser.Slots.Options.Single(o => o.Model.SlotCode == "FB-4").IsSelected = true);
            app.Run("tap \"Confirm\"");
            Assert.Equal(2, Slots(Until(app, s => Slots(s) == 2))); // FB-3 and FB-4 on the next fetch
            // Only slots that are not cancelled are compared, so FB-1 must be cancelled on the
            // server and FB-4 added.
            Assert.Equal(new[] { "FB-3", "FB-4" }, reg.Slots.Where(s => !s.Cancelled).Select(s => s.SlotCode));
            app.Run("tap \"Cancel All\"");
            app.Run("tap \"Yes\"");
            // Cancel All disappearing shows the registration is gone from the page, and the
            // server's status then confirms the cancel.
            Assert.DoesNotContain("Cancel All", Until(app, s => !s.Contains("Cancel All")));
            Assert.Equal(RalviRix.Interfaces.Enums.RegistrationStatus.Cancelled, reg.Status);
        }

        [Fact]
        public async Task ContextMenuCancelsTheRegistrationOnlyAfterYesAndThenNoLongerOffersIt()
        {
            await using var app = await AppSession.StartOnMainAsync();
            app.SignIn();
            Open(app, 1, "My Registration");
            var reg = State(app).Reg(1, 1);
            app.Run("tap \"bigdots\"");
            app.Run("tap \"Cancel Registration\"");
            // Answering No must leave the server's registration approved.
            app.Run("tap \"No\"");
            Assert.Equal(RalviRix.Interfaces.Enums.RegistrationStatus.Approved, reg.Status);
            app.Run("tap \"bigdots\"");
            app.Run("tap \"Cancel Registration\"");
            app.Run("tap \"Yes\"");
            Assert.DoesNotContain("My Registration", Until(app, s => !s.Contains("My Registration")));
            Assert.Equal(RalviRix.Interfaces.Enums.RegistrationStatus.Cancelled, reg.Status);
            // Once the registration is cancelled, the menu no longer offers to cancel it.
            Assert.DoesNotContain("Cancel Registration", app.Run("tap \"bigdots\""));
        }

        /// <summary>The upcoming slots my registrations show (all the sorting shifts run 9 to 12).</summary>
        static int Slots(string screen) => screen.Split("9:00 AM - 12:00 PM\"").Length - 1;

        [Fact]
        public async Task CheckInFromTheCardChecksTheFamilyInAndShowsIt()
        {
            await using var app = await AppSession.StartOnMainAsync();
            app.SignIn();
            Open(app, 4, "Check In");
            // Check In opens a page that lists who can be checked in. Selecting the family member
            // and confirming must mark both the signed-in member's and that member's registrations
            // as checked in.
            var users = app.Run("tap \"Check In\"");
            Assert.Contains("== CheckInUsersPage", users);
            Assert.Contains("Leo Rivera", users);
            app.Run("tap \"Leo Rivera\"");
            app.Run("tap \"Confirm Check-In\"");
            Shows(app, "Checked In");
            Assert.True(State(app).Reg(4, 1).CheckedIn && State(app).Reg(4, 2).CheckedIn);
        }
    }
}
