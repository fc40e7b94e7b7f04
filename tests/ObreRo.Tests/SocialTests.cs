/*
 * Exercises the discussion, story feed, story details and new-story flows through AppSession,
 * seeding the in-process server's State directly and reading it back to check what the app sent.
 * Screen elements are addressed by the numbers the dump prints, found with At, and a send button
 * is taken to be the element right after its editor. Several tests hook CollectionChanged on
 * view-model lists and record Device.IsInvokeRequired, so any list change made off the main thread
 * fails the test. The new-story test also builds the Android story worker by hand to check its
 * success and failure results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AndroidX.Work;
using Microsoft.Extensions.DependencyInjection;
using RalviRix.Mobile.Models.Comments;
using RalviRix.Mobile.Models.Stories;
using Xamarin.Forms;
using Xunit;

namespace ObreRo.Tests
{
    /// <summary>An opportunity's discussion, stories, and posting or editing a story, as the phone runs them.</summary>
    [Collection(PhoneCollection.Name)]
    public class SocialTests
    {
        const string Message = "We cleaned the whole boardwalk in three hours and found a message in a bottle from 1998. Best morning of my year!";

        static ApiServer.State State(AppSession s) => s.Server.Services.GetRequiredService<ApiServer.State>();

        /// <summary>The number of the screen element on the line matching pattern (its first group, or the line's own number).</summary>
        static int At(string screen, string pattern) => int.Parse(Regex.Match(screen, pattern.Contains('(') ? pattern : @"(\d+) " + pattern).Groups[1].Value);

        static async Task<AppSession> SignedIn(string user = "jane", string password = "Volunteer1!")
        {
            // Signing in ends on the life plan page, so back returns to the main screen before the
            // test starts.
            var s = await AppSession.StartOnMainAsync();
            s.SignIn(user, password);
            s.Run("back"); // from the life plan that sign-in opens
            return s;
        }

        /// <summary>Lets the app run until the server holds what the background work sends.</summary>
        static string WaitFor(AppSession s, Func<bool> done)
        {
            // Polls done up to 40 times, 250 ms apart, keeping every dump so that a toast shown
            // while waiting is not lost. It then waits once more so the app can show the result.
            var shown = "";
            for (int i = 0; i < 40 && !done(); i++)
                shown += s.Run("wait 250");
            return shown + s.Run("wait 250");
        }

        /// <summary>
        /// Lists an element and all its logical children depth first. This finds views inside a
        /// page without going through the screen dump.
        /// </summary>
        static IEnumerable<Element> Walk(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Walk));

        [Fact]
        public async Task DiscussionPagesPostsRepliesAndPinsButRefusesAnEmptyMessage()
        {
            await using var s = await SignedIn();
            var comments = State(s).Comments;
            // Each added comment gets a fresh id from NextId and belongs to project 4. With these,
            // project 4 holds 11 comments, the count checked after the empty send.
            for (int i = 0; i < 10; i++)
                comments.Add(new CommentWithoutRepliesDTO { CommentID = State(s).NextId(), ProjectID = 4, UserID = 2, Message = "Note " + i, DateCreated = DateTime.UtcNow, Active = true });
            // Opens the discussion the way a notification would, with its type and opportunity id.
            s.Run("intent notificationType=Discussions opportunityId=4");
            var screen = s.Run("wait 1500");
            Assert.Contains("The garden gate opens at 8.", screen); // the oldest, on the second page
            var editor = At(screen, "editor \"Type your message...\"");
            // The send button is the element numbered right after the message editor.
            s.Run($"tap {editor + 1}");
            Assert.Equal(11, comments.Count(c => c.ProjectID == 4)); // the app sends no empty message
            s.Run($"type {editor} Bring water bottles");
            s.Run("tap \"Notify all participants\"");
            s.Run($"tap {editor + 1}");
            screen = s.Run("wait 500");
            Assert.Contains("Bring water bottles", screen);
            s.Run("tap \"Reply\""); // the newest message's
            // The reply editor's number is read from a fresh dump. The dump returned by typing is
            // then used to find the reply send button.
            screen = s.Run($"type {At(s.Run("screen"), "editor \"Reply...\"")} Two each");
            s.Run($"tap {At(screen, "editor \"Reply...\"") + 1}");
            Assert.Contains("1 reply", s.Run("wait 500"));
            var posted = comments.Single(c => c.Message == "Bring water bottles");
            Assert.Equal("Two each", comments.Single(c => c.ParentId == posted.CommentID).Message);
            screen = s.Run($"tap {At(screen, @"""Reply to message""\s+(\d+) imagebutton2 times")}"); // closes the replies
            // The pattern picks the menu icon directly followed by the posted message's label, so
            // the menu opens for that message.
            s.Run($"tap {At(screen, @"(\d+) iconview dotsvertical\s+\d+ label ""Bring water bottles""")}");
            Assert.Contains("Message pinned", s.Run("tap \"Pin message\""));
            Assert.True(posted.IsPinned);
            // Waiting 4.2 s lets the toast close. The count reads 2: the message pinned here plus
            // one other.
            Assert.Contains("2 pinned messages", s.Run("wait 4200"));
            s.Run($"tap {At(s.Run("screen"), @"(\d+) iconview dotsvertical\s+\d+ label ""Bring water bottles""")}");
            s.Run("tap \"Remove message\"");
            s.Run("tap \"Remove\"");
            Assert.Contains("1 pinned message\"", s.Run("wait 4200")); // the removed one is no longer counted
            // The discussion is the top modal page, and its content's binding context is the view
            // model hooked below.
            var vm = s.OnMain(() => (ViewModels.OpportunityDiscussionViewModel)((ContentPage)App.Instance.MainPage.Navigation.ModalStack[^1]).Content.BindingContext);
            var offMain = false;
            // Each handler ORs in whether it ran off the main thread, so a single off-thread
            // change is enough to set the flag.
            s.OnMain(() => { vm.Comments.CollectionChanged += (_, _) => offMain |= Device.IsInvokeRequired; vm.PinnedComments.CollectionChanged += (_, _) => offMain |= Device.IsInvokeRequired; return 0; });
            s.Run($"tap {At(s.Run("screen"), "imagebutton2 dotsvertical")}");
            s.Run("tap \"Remove discussion\"");
            s.Run("tap \"Remove\"");
            s.Run("wait 4200");
            Assert.False(offMain); // the shown lists change on the main thread
        }

        [Fact]
        public async Task StoriesPageDotsFollowThePhotosAndACommentIsPosted()
        {
            await using var s = await SignedIn();
            // Ten stories by user 3, each with an id from NextId and no images. After this the
            // feed must list 14 distinct stories.
            for (int i = 0; i < 10; i++)
                State(s).Stories.Add(new StoryDTO { StoryID = State(s).NextId(), UserID = 3, Title = "Day " + i, Message = "Notes", DateCreated = DateTime.UtcNow, Images = new List<StoryImageDTO>() });
            s.Run("tap \"Stories\"");
            Assert.Contains("Sunrise at Coney Island", s.Run("wait 1000")); // the oldest, on the second page
            var offMain = false; // a list on screen changed off the UI thread
            s.OnMain(() =>
            {
                var stories = App.Instance.ViewModel.Stories;
                stories.Items.CollectionChanged += (_, _) => offMain |= Device.IsInvokeRequired;
                // Each handler call ORs in whether the change came off the UI thread.
                stories.RefreshCommand.Execute(null);
                stories.RefreshCommand.Execute(null); // pulled again while the first pull loads
                return 0;
            });
            s.Run("wait 1500");
            // 14 items with 14 distinct ids means the second refresh did not add any story twice.
            Assert.Equal((14, 14, false), s.OnMain(() => (App.Instance.ViewModel.Stories.Items.Count, App.Instance.ViewModel.Stories.Items.Select(x => x.Id).Distinct().Count(), offMain)));
            s.Run("tap \"Sunrise at Coney Island\"");
            Assert.Contains("Similar stories", s.Run("wait 1500"));
            var dots = s.OnMain(() =>
            {
                // Walks the top modal page to reach the details view, the carousel and the dots
                // view without the dump.
                var page = Walk(App.Instance.MainPage.Navigation.ModalStack[^1]).ToList();
                ((ViewModels.StoryViewModel)page.OfType<Views.StoryDetailsView>().Single().BindingContext).Comments.CollectionChanged += (_, _) => offMain |= Device.IsInvokeRequired;
                var carousel = page.OfType<CarouselView>().Single();
                carousel.CurrentItem = ((IList)carousel.ItemsSource)[1]; // the user swipes to the second photo
                return page.OfType<Views.DotsView>().Single();
            });
            // Two photos give two dots, and moving the carousel to the second photo selects dot
            // index 1.
            Assert.Equal((2, 1), s.OnMain(() => (dots.Count, dots.SelectedIndex)));
            var screen = s.Run("tap \"2 comments\"");
            // The dump from opening the comments gives both the editor and, one number higher, its
            // send button.
            s.Run($"type {At(screen, "editor \"Type your comment...\"")} Lovely sunrise");
            s.Run($"tap {At(screen, "editor \"Type your comment...\"") + 1}");
            Assert.Contains("3 comments", s.Run("wait 1000"));
            Assert.False(offMain);
            var comment = State(s).Comments.Single(c => c.Message == "Lovely sunrise");
            // The stored comment is tied to story 1 and user 1.
            Assert.Equal((1, 1), (comment.StoryID, comment.UserID));
        }

        [Fact]
        public async Task NewStoryWithAPhotoIsPostedThroughTheBackgroundWorkerThenEdited()
        {
            await using var s = await SignedIn();
            // A new temporary folder holds the same bytes under two file names for the picker to
            // return.
            var folder = Directory.CreateTempSubdirectory("obrero-gallery").FullName;
            var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");
            File.WriteAllBytes(Path.Combine(folder, "bottle.png"), png);
            File.WriteAllBytes(Path.Combine(folder, "boardwalk.png"), png);
            s.Run("tap \"Stories\"");
            s.Run("tap \"pluscircledefault\"");
            s.Run("pick"); // the user backs out of the camera
            s.Run("tap \"Add pictures\"");
            // After the cancelled pick, choosing Take a Photo must not show an error dialog. The
            // next pick then supplies the file.
            Assert.DoesNotContain("[dialog] Error", s.Run("tap \"Take a Photo\""));
            s.Run("pick " + Path.Combine(folder, "bottle.png"));
            s.Run("tap \"Add pictures\"");
            s.Run("tap \"Choose from Gallery\"");
            s.OnMain(() =>
            {
                // a drop on the delete target while no picture is being dragged
                ((ViewModels.NewStoryViewModel)App.Instance.MainPage.Navigation.NavigationStack[^1].BindingContext).ImageItems.ItemDroppedOnDelete.Execute(null);
                return 0;
            });
            // The drop with nothing dragged must not crash the phone.
            Assert.DoesNotContain("[phone] crash", s.Run("wait 500"));
            s.Run("tap \"Link opportunity\"");
            var screen = s.Run("tap \"Coney Island Beach Cleanup\""); // from jane's completed opportunities
            s.Run($"type {At(screen, "entry \"Story title\"")} Bottle on the beach");
            s.Run($"type {At(screen, "editor \"Write your story here...\"")} {Message}");
            var stories = State(s).Stories;
            // Posting goes through background work, so the dumps gathered while waiting for the
            // server to hold the story are joined to the tap's dump to find the toast.
            screen = s.Run("tap \"Post\"") + WaitFor(s, () => stories.Any(x => x.Title == "Bottle on the beach"));
            Assert.Contains("Story successfully submitted", screen);
            var story = stories.Single(x => x.Title == "Bottle on the beach");
            // The linked opportunity arrives as project 5, and the full message is kept.
            Assert.Equal((5, Message), (story.ProjectId, story.Message));
            // The feed shows the uploaded photo under a numbered name ending in .jpg, just before
            // the story's title.
            Assert.Matches(@"image http://\S+/media/\d+-bottle\.jpg\s+\d+ label ""Bottle on the beach""", s.Run("wait 500"));

            s.Run("tap \"Bottle on the beach\"");
            s.Run("tap \"bigdots\"");
            s.Run("tap \"Edit story\"");
            s.Run("pick " + Path.Combine(folder, "boardwalk.png"));
            s.Run("tap \"Add pictures\"");
            screen = s.Run("tap \"Choose from Gallery\"");
            // Taps the frame that follows the boardwalk image so it is selected when Set as cover
            // photo is tapped.
            s.Run($"tap {At(screen, @"boardwalk\.jpg\s+(\d+) frame")}");
            s.Run("tap \"Set as cover photo\"");
            screen = s.Run("tap \"Save\"") + WaitFor(s, () => story.Images.Count() == 2);
            Assert.Contains("Story successfully updated", screen);
            // The chosen cover is listed first, ahead of the earlier photo.
            Assert.Matches(@"-boardwalk\.jpg \S+-bottle\.jpg$", string.Join(" ", story.Images.Select(i => i.Url))); // the cover first
            s.Run("wait 4200"); // the toast closes (the popup stack outlives this phone)

            // The worker as WorkManager runs it: done only once the story is sent, and failed (with a toast) when it was not.
            Task<(Type, bool)> Work(string title, params string[] files) => Task.Run(() => (new ObreRo.Android.Services.StoryBackgroundWorker(global::Android.App.Application.Context,
                (WorkerParameters)Activator.CreateInstance(typeof(WorkerParameters), BindingFlags.NonPublic | BindingFlags.Instance, null,
                    new object[] { new Data.Builder().PutString("TITLE", title).PutString("MESSAGE", Message).PutStringArray("FILES", files).Build() }, null)).DoWork().GetType(),
                stories.Any(x => x.Title == title)));
            // Work builds the worker from the app context and a WorkerParameters made through its
            // non-public constructor, passing the title, message and file list as input data. It
            // runs DoWork on a pool thread and returns the result's type with whether the server
            // now holds a story of that title. With no files, the story is sent and the result is
            // Success.
            Assert.Equal((typeof(ListenableWorker.Result.Success), true), await Work("Sandcastles"));
            // A missing file yields Failure with no story on the server, and the failure toast is
            // read from the next dump.
            Assert.Equal((typeof(ListenableWorker.Result.Failure), false), await Work("Lost photo", Path.Combine(folder, "gone.png"))); // the picked photo's file is gone
            Assert.Contains("Story could not be submitted", s.Run("wait 500"));
            // Waits for the failure toast to close before the test ends.
            s.Run("wait 4200");
        }

        [Fact]
        public async Task BannedAccountGetsTheAppsMessageInsteadOfTheNewStoryPage()
        {
            // This account is refused when it tries to post.
            await using var s = await SignedIn("dana", "Volunteer3!");
            s.Run("tap \"Stories\"");
            var screen = s.Run("tap \"pluscircledefault\"");
            Assert.Contains("You are not allowed to post content", screen);
            // The new-story page's name appears neither in the dump after the tap nor after the
            // message has had time to close.
            Assert.DoesNotContain("NewStoryPage", screen + s.Run("wait 4200"));
        }
    }
}
