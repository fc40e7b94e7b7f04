using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ApiServer;
using Microsoft.AspNetCore.Builder;
using RalviRix.Interfaces;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Api.Client;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Account;
using RalviRix.Mobile.Models.Opportunities;
using RalviRix.Mobile.Models.Questionnaires;
using RalviRix.Mobile.Models.Stories;
using Xunit;

namespace ObreRo.Tests
{
    /// <summary>
    /// The app's ApiClient against the API server stand-in, started with its seed on a free
    /// loopback port for each test. Jane (1) has a son Leo (2) and leads opportunity 4; Priya (3)
    /// leads opportunity 1; Sam (4) writes stories.
    /// </summary>
    public class ApiServerTests : IAsyncLifetime
    {
        const string JanePhone = "+1 212-555-0142", JaneEmail = "jane.rivera@example.org";
        WebApplication server;
        string url;
        ApiClient client;

        public async Task InitializeAsync()
        {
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

        ApiClient NewClient() => new ApiClient(url, "1") { Log = _ => { } };

        Task<LoginResultDTO> SignIn(string user = "jane", string password = "Volunteer1!", ApiClient api = null) =>
            (api ?? client).SECCLoginAsync(new LoginDTO { UserName = user, Password = password });

        string CodeSentTo(string recipient) => Regex.Match(Server.LastMessageTo(server, recipient), @"\b\d{6}\b").Value;

        [Fact]
        public async Task TokenLoginAcceptsEmailAndPasswordAndRefusesWithInvalidGrant()
        {
            var result = await client.LoginRalviRixAsync(new LoginDTO { UserName = JaneEmail, Password = "Volunteer1!" });
            Assert.Equal(("jane", "1"), (client.Authorization.UserName, result.UserId));
            var error = await Assert.ThrowsAsync<ApiException>(() => client.LoginRalviRixAsync(new LoginDTO { UserName = "jane", Password = "nope" }));
            Assert.Contains("invalid_grant", error.Message);
        }

        [Fact]
        public async Task WrongPasswordIsInvalidCredentials()
        {
            Assert.Equal(LoginResult.InvalidCredentials, (await SignIn(password: "volunteer1!")).Result);
            Assert.Null(client.Authorization);
        }

        [Fact]
        public async Task TextedCodeSignsInOnce()
        {
            var sms = await client.SECCSMSLoginAsync(new LoginSMSDTO { PhoneNumber = "(212) 555-0142" });
            Assert.Equal((LoginSMSResult.Success, "jane"), (sms.Result, sms.UserName));
            var code = CodeSentTo(JanePhone);
            Assert.Equal(LoginResult.Success, (await SignIn(sms.UserName, code)).Result);
            Assert.Equal(LoginResult.InvalidCredentials, (await SignIn(sms.UserName, code)).Result);
        }

        [Fact]
        public async Task UnknownPhoneNumberIsInvalidPhoneNumber()
        {
            var sms = await client.SECCSMSLoginAsync(new LoginSMSDTO { PhoneNumber = "+1 305-555-0000" });
            Assert.Equal(LoginSMSResult.InvalidPhoneNumber, sms.Result);
        }

        [Fact]
        public async Task EmailedResetCodeSetsANewPassword()
        {
            Assert.True((await client.ForgotPassword(new ForgotPasswordDTO { EmailAddress = JaneEmail })).IsSuccess);
            var code = CodeSentTo(JaneEmail);
            Assert.True((await client.VerifyResetPasswordCode(new VerifyResetPasswordCodeDTO { Code = code })).IsSuccess);
            await client.ResetPassword(new ResetPasswordDTO { Code = code, NewPassword = "Sunflower7" });
            Assert.Equal("jane", client.Authorization.UserName);
            Assert.Equal(LoginResult.Success, (await SignIn(password: "Sunflower7", api: NewClient())).Result);
        }

        [Fact]
        public async Task BadResetCodeIsRefused()
        {
            var result = await client.VerifyResetPasswordCode(new VerifyResetPasswordCodeDTO { Code = "123456" });
            Assert.Equal((false, "The code is not valid or has expired."), (result.IsSuccess, result.ErrorMessage));
        }

        [Fact]
        public async Task UnknownTokenRaisesOnUnauthorizedButLoginStillWorks()
        {
            var raised = false;
            client.OnUnauthorized += (s, e) => raised = true;
            client.Authorization = new LoginResultDTO { AccessToken = "expired" };
            Assert.Null(await client.GetProfileAsync());
            Assert.True(raised);
            Assert.Equal(LoginResult.Success, (await SignIn()).Result);
        }

        [Fact]
        public async Task SearchAppliesKeywordMeetingTypeOrganizationAndPaging()
        {
            var garden = await client.SearchOpportunitiesAsync(new OpportunitiesSearchFilters { keyword = "garden", MeetingType = OpportunityMeetingType.InPerson });
            Assert.Equal(new[] { 4 }, garden.Results.Select(o => o.OpportunityId));
            var page2 = await client.SearchOpportunitiesAsync(new OpportunitiesSearchFilters { PartnerOrganizationIds = new[] { 2 }, sort = "date" }, 2, 2);
            Assert.Equal((3, 9), (page2.PageInfo.TotalRecords, page2.Results.Single().OpportunityId));
        }

        [Fact]
        public async Task SearchQueryCarriesRepeatedIdsDatesAndDoublesWithADot()
        {
            var culture = CultureInfo.CurrentCulture;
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
                Assert.Equal(new[] { 1, 2 }, found.Results.Select(o => o.OpportunityId).OrderBy(id => id));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task RegisterForATimeSlotThenCancel()
        {
            await SignIn();
            Assert.True((await client.GetOpportunityAsync(2)).TimeSlots.Single(t => t.SlotCode == "FB-3").Full);
            var dto = new OpportunityRegisterDTO { SelectedTimeSlots = new List<string> { "FB-3" }, MasterApplicationAnswers = new(), OpportunityApplicationAnswers = new() };
            Assert.False((await client.RegisterForOpportunityAsync(2, dto, 1)).IsSuccess);
            dto.SelectedTimeSlots = new List<string> { "FB-2" };
            Assert.True((await client.RegisterForOpportunityAsync(2, dto, 1)).IsSuccess);
            var registrations = await client.GetOpportunityRegistrationsAsync(2, new List<int> { 1, 2 });
            Assert.Equal((RegistrationStatus?)RegistrationStatus.Approved, registrations[0].RegistrationStatus);
            Assert.Equal("FB-2", registrations[0].RegisterdForUpcomingTimeSlots.Single().SlotCode);
            Assert.Null(registrations[1].RegistrationStatus);
            await client.CancelOpportunityRegistrationAsync(2, 1);
            Assert.Equal((RegistrationStatus?)RegistrationStatus.Cancelled, (await client.GetOpportunityRegistrationsAsync(2, new List<int> { 1 }))[0].RegistrationStatus);
        }

        [Fact]
        public async Task LeaderChecksInTheFamilyWhileTheWindowIsOpen()
        {
            await SignIn();
            var users = new List<OpportunityCheckInUserDTO> { new() { UserId = 1, CheckedIn = true }, new() { UserId = 2, CheckedIn = false } };
            Assert.True((await client.CheckInAsync(4, new OpportunityCheckInDTO { Users = users })).IsSuccess);
            var registrations = await client.GetOpportunityRegistrationsAsync(4, new List<int> { 1, 2 });
            Assert.Equal(new[] { true, false }, registrations.Select(r => r.CheckedIn));
            Assert.True(registrations[0].CheckInAvailable(DateTime.UtcNow));
            Assert.False((await client.CheckInAsync(1, new OpportunityCheckInDTO { Users = users })).IsSuccess);
        }

        [Fact]
        public async Task DiscussionCommentIsPostedAndPinned()
        {
            await SignIn();
            Assert.True((await client.PostOpportunityDiscussionCommentAsync(4, "Bring water!")).IsSuccess);
            var newest = (await client.OpportunityDiscussionCommentsAsync(4, 1)).Results[0];
            Assert.Equal(("Bring water!", 4, false), (newest.Message, newest.ProjectID, newest.IsPinned));
            Assert.True((await client.ToggleDiscussionCommentPinAsync(4, newest.CommentID)).IsSuccess);
            Assert.True((await client.OpportunityDiscussionCommentAsync(4, newest.CommentID)).IsPinned);
            Assert.Contains(await client.OpportunityDiscussionPinnedCommentsAsync(4), c => c.CommentID == newest.CommentID);
        }

        [Fact]
        public async Task StoryWithAnUploadedImageIsServedBack()
        {
            await SignIn();
            var file = Path.Combine(Path.GetTempPath(), $"story-{Guid.NewGuid():N}.jpg");
            File.WriteAllBytes(file, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 });
            var image = await client.PostNewStoryImageAsync(file);
            var story = await client.PostNewStoryAsync("Three new beds", "We built\r\nthree raised beds.", 4, new List<StoryImageDTO> { image, null });
            Assert.Equal((image.Url, "Community Garden Days"), (story.DefaultImage, story.ProjectName));
            using (var http = new HttpClient())
                Assert.Equal(File.ReadAllBytes(file), await http.GetByteArrayAsync(image.Url));
            Assert.Equal(story.StoryID, (await client.StoriesAsync(4)).Results[0].StoryID);
            File.Delete(file);
        }

        [Fact]
        public async Task BlockedAuthorsStoriesAreGone()
        {
            await SignIn();
            Assert.Contains((await client.StoriesAsync()).Results, s => s.UserID == 4);
            Assert.True((await client.BlockContentAsync(4, BlockedContentType.User)).IsSuccess);
            Assert.DoesNotContain((await client.StoriesAsync()).Results, s => s.UserID == 4);
        }

        [Fact]
        public async Task ProfileTagsAndFamilyMembers()
        {
            await SignIn();
            Assert.Equal(new[] { 201 }, (await client.UpdateTags(new UpdateTagsDTO { TagIds = new[] { 201, 999 } })).Tags.Select(t => t.TagId));
            var mia = await client.AddFamilyMemberAsync(new AddFamilyMemberDTO { FirstName = "Mia", LastName = "Rivera", Email = "mia@example.org", BirthDate = new DateTime(2017, 5, 1) });
            Assert.Equal(new[] { "Leo", "Mia" }, (await client.GetProfileAsync()).FamilyMembers.Select(m => m.FirstName));
            Assert.True(await client.RemoveFamilyMemberAsync(mia.UserId));
            Assert.Equal(new[] { "Leo" }, (await client.GetProfileAsync()).FamilyMembers.Select(m => m.FirstName));
        }

        [Fact]
        public async Task MemberInfoAnswersAreStoredAndRequiredOnesChecked()
        {
            await SignIn();
            var form = await client.GetMemberInfo();
            Assert.Equal("M", form.Questions.Single(q => q.FormQuestionId == 104).Value);
            var answers = new List<QuestionResponseDTO>
            {
                new() { FormQuestionId = 104, Options = new List<string> { "L" } },
                new() { FormQuestionId = 106, Options = new List<string> { "Cooking", "Teaching" } },
                new() { FormQuestionId = 108, FileName = "check.pdf", FileBase64 = Convert.ToBase64String(Encoding.ASCII.GetBytes("%PDF-1.4")) }
            };
            Assert.False((await client.UpdateMemberInfo(new QuestionnaireResponseDTO { FormId = form.FormId, Answers = answers })).IsSuccess);
            answers.Add(new() { FormQuestionId = 102, Value = "Carlos Rivera, 212-555-0199" });
            Assert.True((await client.UpdateMemberInfo(new QuestionnaireResponseDTO { FormId = form.FormId, Answers = answers })).IsSuccess);
            var values = (await client.GetMemberInfo()).Questions.ToDictionary(q => q.FormQuestionId, q => q.Value);
            Assert.Equal(("L", "Cooking,Teaching", "check.pdf"), (values[104], values[106], values[108]));
        }

        [Fact]
        public async Task RegisteredDeviceGetsDiscussionPushesUntilRemoved()
        {
            var device = "fcm-" + Guid.NewGuid().ToString("N");
            await SignIn();
            await client.RegisterDevice(new RegisterDeviceDTO { ExternalDeviceHandle = device, PlatformType = PushNotificationPlatformType.Android });
            var priya = NewClient();
            await SignIn("priya", "Coordinator1!", priya);
            await priya.PostOpportunityDiscussionCommentAsync(1, "Gloves are in the van.", notifyAll: true);
            Assert.Equal("Priya in Riverside Park Tree Planting: Gloves are in the van.", Server.LastMessageTo(server, device));
            await client.RemoveDevice(new RemoveDeviceDTO { ExternalDeviceHandle = device });
            await priya.PostOpportunityDiscussionCommentAsync(1, "See you at nine.", notifyAll: true);
            Assert.EndsWith("Gloves are in the van.", Server.LastMessageTo(server, device));
        }
    }
}
