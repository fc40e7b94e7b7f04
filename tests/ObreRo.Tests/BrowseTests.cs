/*
 * Drives the Home, Serve and Categories pages through their view models, on the app's main thread,
 * in a fresh AppSession per test. Each test then reads the bound collections or the phone's screen
 * text. Do runs an action through OnMain and then issues a phone wait, so the fetches the action
 * starts can finish before anything is asserted. Names snapshots a results list's item names on
 * the main thread. One test adds records to the server's State directly, and another rewrites one
 * response through the client's OnResponse hook, so both the seeded data and the app's handling of
 * odd replies are covered.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObreRo.ViewModels;
using Xunit;

namespace ObreRo.Tests
{
    /// <summary>Home, Serve (search, filter, sort, endless list) and the Categories browse, as the pages bind them.</summary>
    [Collection(PhoneCollection.Name)]
    public class BrowseTests
    {
        /// <summary>
        /// This is a property rather than a field, so each access reads the view model of whatever
        /// App.Instance is current at that moment.
        /// </summary>
        static MainViewModel Main => App.Instance.ViewModel;

        /// <summary>Runs an action on the app's main thread (as a tap does), then lets the app work.</summary>
        static void Do(AppSession s, Action action, int ms = 1000)
        {
            // OnMain needs a function with a result, so the action is wrapped to return 0.
            s.OnMain(() => { action(); return 0; });
            // The wait, 1000 ms by default, gives the asynchronous loads the action starts time to
            // finish before the caller asserts.
            s.Run("wait " + ms);
        }

        /// <summary>
        /// Reads the names inside OnMain so the list is not read while the main thread is changing
        /// it.
        /// </summary>
        static string[] Names(AppSession s, Func<OpportunitySearchResultsViewModel> list) =>
            s.OnMain(() => list().Items.Select(x => x.Model.Name).ToArray());

        [Fact]
        public async Task HomeSignedInShowsUpcomingFamilyRecommendedStoriesAndLifeplanPromptAndCardsOpenDetails()
        {
            await using var s = await AppSession.StartOnMainAsync();
            s.SignIn();
            Do(s, () => Main.Home.ShowCommand.Execute(null), 1500);
            var home = s.OnMain(() => Main.Home);
            // The lambda returns the assigned status only because OnMain needs a value. Setting
            // Busy on the Home tab shows the loading state without needing a slow fetch.
            s.OnMain(() => { Main.Tab = MainViewModel.Tabs.Home; return home.Status = RedCorners.Models.TaskStatuses.Busy; }); // as while it loads
            Assert.Contains("busy", s.Run("screen")); // the sections' loading indicators run
            // Each section is copied to a list inside OnMain, so the assertion works on a snapshot
            // rather than on the live bound collection.
            Assert.Contains("Riverside Park Tree Planting", s.OnMain(() => home.UpcomingOpportunities.Select(x => x.Model.Name).ToList()));
            Assert.Equal("Leo Rivera", s.OnMain(() => home.FamilyOpportunities.Single().Name));
            Assert.NotEmpty(s.OnMain(() => home.RecommendedForYouOpportunities.ToList()));
            Assert.Equal(4, s.OnMain(() => home.RecentStories.Count)); // all the server has (it asks for 5)
            Assert.True(home.ShowLifeplanPrompt);
            Do(s, () => home.UpcomingOpportunities[0].DetailsCommand.Execute(null));
            // The details page that opens is the top of the modal stack. Its content's binding
            // context must be the view model for the same opportunity as the card that was tapped.
            Assert.Equal(s.OnMain(() => home.UpcomingOpportunities[0].Model.OpportunityId),
                s.OnMain(() => ((OpportunityViewModel)((Xamarin.Forms.ContentPage)App.Instance.MainPage.Navigation.ModalStack[^1]).Content.BindingContext).Model.OpportunityId));
            // The member's own entry comes back with a null list: the other sections still fill in.
            App.Instance.Client.OnResponse += (_, r) => { if (r.Request.Resource == "v1/account/opportunities") { var a = JArray.Parse(r.Content); a[0]["Opportunities"] = null; r.Content = a.ToString(); } };
            // The OnResponse handler stays attached, so this refresh receives the account
            // opportunities body with the first entry's list set to null.
            Do(s, () => home.RefreshCommand.Execute(null), 1500);
            // The upcoming section must end up empty rather than break the refresh, and the family
            // section must keep its single member.
            Assert.Empty(s.OnMain(() => home.UpcomingOpportunities.ToList()));
            Assert.Equal("Leo Rivera", s.OnMain(() => home.FamilyOpportunities.Single().Name));
        }

        [Fact]
        public async Task ServeFilterAndSortGiveTheServersFilteredOrderAndNoMatchShowsTheEmptyState()
        {
            await using var s = await AppSession.StartOnMainAsync();
            // Tapping the Serve tab selects it on the screen; the results view model is then taken
            // from the main view model.
            s.Run("tap \"Serve\"");
            var results = s.OnMain(() => Main.Serve.Opportunities);
            Do(s, () => results.FilterCommand.Execute(null));
            Do(s, () =>
            {
                // Toggling one tag inside a category and applying the filter sends that tag to the
                // server, which decides which opportunities match.
                Main.Filter.Categories.First(c => c.Title == "Environment").Question.Items.First(t => t.Title == "Tree Planting").ToggleCommand.Execute(null);
                Main.Filter.ApplyCommand.Execute(null);
            });
            Assert.Equal(new[] { "Hudson Valley Trail Care", "Riverside Park Tree Planting" }, Names(s, () => results)); // newest first
            Do(s, () => results.SortCommand.Execute(null));
            Do(s, () =>
            {
                // Choosing Upcoming reverses the two matches, which shows that the order follows
                // the sort sent to the server.
                Main.Sort.Items.First(x => x.Name == "Upcoming").SelectedCommand.Execute(null);
                Main.Sort.ApplyCommand.Execute(null);
            });
            Assert.Equal(new[] { "Riverside Park Tree Planting", "Hudson Valley Trail Care" }, Names(s, () => results));
            Do(s, () =>
            {
                // A keyword with no match must leave the list empty and marked as fully loaded.
                // The page shows this as its empty-state text.
                results.Keyword = "no such thing";
                results.SearchCommand.Execute(null);
            });
            Assert.True(results.IsEmpty && results.IsEverythingLoaded);
            Assert.Contains("No opportunities found for selected filters.", s.Run("screen"));
            Do(s, () => results.FilterCommand.Execute(null));
            Do(s, () =>
            {
                // This toggle is made only so that Cancel has a change to throw away.
                Main.Filter.Duration.Items.First(x => x.Title == "Ongoing Opportunity").ToggleCommand.Execute(null);
                Main.Filter.CancelCommand.Execute(null);
            });
            Assert.Equal("All", s.OnMain(() => Main.Filter.Duration.SelectedItem.Title)); // Cancel puts back the type it opened with
            Do(s, () => results.FilterCommand.Execute(null));
            Do(s, () =>
            {
                // The zip code is typed and then Reset is pressed with no Apply in between, so the
                // check is that Reset also clears input that was not yet applied.
                Main.Filter.ZipCode = "10001";
                Main.Filter.ResetCommand.Execute(null);
            });
            Assert.Null(s.OnMain(() => results.Filters.latitude)); // Reset drops the typed zip code too
        }

        [Fact]
        public async Task ServeListLoadsPageAfterPageUntilTheServerHasNoMore()
        {
            await using var s = await AppSession.StartOnMainAsync();
            // The server's State comes from its DI container. Locking on it holds off any other
            // code that locks the same object while the list grows.
            var state = s.Server.Services.GetRequiredService<ApiServer.State>();
            lock (state)
                for (int i = 0; i < 15; i++)
                {
                    // The JSON round trip deep-copies one of the first eight opportunities (i % 8
                    // cycles through indexes 0 to 7), giving 15 new records with ids 100 to 114.
                    var copy = JsonConvert.DeserializeObject<ApiServer.Opportunity>(JsonConvert.SerializeObject(state.Opportunities[i % 8]));
                    copy.OpportunityId = 100 + i;
                    state.Opportunities.Add(copy);
                }
            s.Run("tap \"Serve\""); // the list shows its rows; the last ones ask for the next page
            s.Run("wait 1500");
            var results = s.OnMain(() => Main.Serve.Opportunities);
            // The total is read from the server itself rather than counted from the seed. It must
            // exceed 20 and the list must report that everything is loaded.
            var total = (int)JObject.Parse(await new HttpClient().GetStringAsync(s.Url + "v1/opportunities"))["PageInfo"]["TotalRecords"];
            Assert.True(total > 20 && results.IsEverythingLoaded);
            // The number of distinct ids must equal the server's total, so every record reached
            // the list, counted once even if a row appears twice.
            Assert.Equal(total, s.OnMain(() => results.Items.Select(x => x.Model.OpportunityId).Distinct().Count()));
        }

        [Fact]
        public async Task CategoriesLeadToATagsOpportunitiesAndAnOrganizationsDetailsAndOpportunities()
        {
            await using var s = await AppSession.StartOnMainAsync();
            s.Run("tap \"Categories\"");
            var browse = s.OnMain(() => Main.Categories);
            // Opening a category and then one of its tags loads that tag's opportunities. They
            // must be the same two that the Serve tag filter returned.
            Do(s, () => browse.Categories.First(c => c.Title == "Environment").ShowCommand.Execute(null), 300);
            Do(s, () => browse.SelectedCategory.Tags.First(t => t.Title == "Tree Planting").ShowCommand.Execute(null));
            Assert.Equal(new[] { "Hudson Valley Trail Care", "Riverside Park Tree Planting" }, Names(s, () => browse.SelectedTag.Opportunities));

            // Switching to organizations, then selecting one, loads that organization's own
            // opportunities.
            Do(s, () => browse.SeeOrganizationsCommand.Execute(null), 300);
            Do(s, () => browse.Organizations.First(o => o.Model.Name == "Harbor Food Bank").SelectCommand.Execute(null));
            Assert.Equal(new[] { "Food Bank Sorting Shifts" }, Names(s, () => browse.SelectedOrganization.Opportunities));
            // The website command hands an https address to the phone, which prints an open line
            // for it.
            s.OnMain(() => { browse.SelectedOrganization.WebsiteCommand.Execute(null); return 0; });
            Assert.Contains("[phone] open https://", s.Run("wait 300"));
        }
    }
}
