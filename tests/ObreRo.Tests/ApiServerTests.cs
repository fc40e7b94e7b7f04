/*
 * Exercises the app's ApiClient against a real ApiServer.Server that is started for each test.
 * InitializeAsync reserves a free loopback port, starts the server on it and builds one client,
 * and DisposeAsync stops and disposes that server afterwards. xUnit makes a new instance of the
 * class for each test, so no server, port or client is shared between tests. The tests cover the
 * token sign-in with its error text, the unauthorized event for an unknown token, and the search
 * query's format under a culture that writes decimals with a comma.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ApiServer;
using Microsoft.AspNetCore.Builder;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Api.Client;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Opportunities;
using Xunit;

namespace ObreRo.Tests
{
    /// <summary>
    /// The app's ApiClient itself (its search query, its 401 event, its token sign-in errors), against
    /// the API server stand-in started with its seed on a free loopback port for each test.
    /// </summary>
    public class ApiServerTests : IAsyncLifetime
    {
        /// <summary>
        /// Email of the seeded member whose user name is expected on the client's Authorization
        /// after signing in with this address.
        /// </summary>
        const string JaneEmail = "jane.rivera@example.org";
        WebApplication server;
        string url;
        ApiClient client;

        public async Task InitializeAsync()
        {
            // Binding port 0 makes the OS pick a free port. The listener is used only to read that
            // number, and it is stopped so the server can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            url = $"http://{IPAddress.Loopback}:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            server = await Server.StartAsync(url);
            client = NewClient();
        }

        public async Task DisposeAsync()
        {
            await server.StopAsync();
            await server.DisposeAsync();
        }

        /// <summary>
        /// The second argument is passed through unchanged. Log is set to a delegate that discards
        /// every message, so the client prints nothing during tests.
        /// </summary>
        ApiClient NewClient() => new ApiClient(url, "1") { Log = _ => { } };

        Task<LoginResultDTO> SignIn() => client.SECCLoginAsync(new LoginDTO { UserName = "jane", Password = "Volunteer1!" });

        [Fact]
        public async Task TokenLoginAcceptsEmailAndPasswordAndRefusesWithInvalidGrant()
        {
            var result = await client.LoginRalviRixAsync(new LoginDTO { UserName = JaneEmail, Password = "Volunteer1!" });
            // Signing in by email must still store the plain user name, and the result must carry
            // UserId "1". The tuple checks both values in one assertion.
            Assert.Equal(("jane", "1"), (client.Authorization.UserName, result.UserId));
            // A wrong password must throw ApiException rather than return a failed result, and its
            // message must carry the OAuth error code invalid_grant.
            var error = await Assert.ThrowsAsync<ApiException>(() => client.LoginRalviRixAsync(new LoginDTO { UserName = "jane", Password = "nope" }));
            Assert.Contains("invalid_grant", error.Message);
        }

        [Fact]
        public async Task UnknownTokenRaisesOnUnauthorizedButLoginStillWorks()
        {
            var raised = false;
            client.OnUnauthorized += (s, e) => raised = true;
            // The server does not know this token. GetProfileAsync is expected to return null and
            // raise OnUnauthorized rather than throw.
            client.Authorization = new LoginResultDTO { AccessToken = "expired" };
            Assert.Null(await client.GetProfileAsync());
            Assert.True(raised);
            // After the unauthorized response, the same client must still be able to sign in.
            Assert.Equal(LoginResult.Success, (await SignIn()).Result);
        }

        [Fact]
        public async Task SearchQueryCarriesRepeatedIdsDatesAndDoublesWithADot()
        {
            var culture = CultureInfo.CurrentCulture;
            // German formatting writes decimals with a comma, so this checks that the query still
            // sends coordinates and distance in a form the server parses.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Tags 101, 201 and 401 give 1, 2, 7 and 9; the week leaves out 9, five miles from 10001 leaves out 7.
                var today = DateTime.UtcNow.Date;
                var found = await client.SearchOpportunitiesAsync(new OpportunitiesSearchFilters
                {
                    daterange = OpportunityDateRange.RANGE, StartDate = today, EndDate = today.AddDays(6), CustomCategoryIds = new[] { 101, 201, 401 },
                    latitude = 40.7506, longitude = -73.9972, distance = 5
                });
                // The ids are sorted before comparing because only the set of matches is checked,
                // not the server's order.
                Assert.Equal(new[] { 1, 2 }, found.Results.Select(o => o.OpportunityId).OrderBy(id => id));
            }
            finally
            {
                // Restores the culture even when an assertion throws, so later code on this thread
                // is not affected.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
