/*
 * Wraps the server's HTTP API for a mobile app. Each endpoint method builds a relative path and
 * passes it to RequestAsync, which gets its headers from CreateRequest, encodes the dto, runs the
 * call and raises events based on the status code. The typed overload then deserializes only 200
 * and 201 bodies and returns the default value otherwise. Login-style methods store the returned
 * token in Authorization and raise OnLoggedIn, so later requests carry a bearer header until
 * LogoutAsync clears it. Failed requests, 401 and 410 responses, and exceptions all come back from
 * RequestAsync as null.
 */
using System;
using System.Threading.Tasks;
using RalviRix.Mobile.Models;
using Newtonsoft.Json;
using RestSharp;
using System.Net;
using System.Collections.Generic;
using RalviRix.Mobile.Models.Account;
using RalviRix.Mobile.Models.Comments;
using RalviRix.Mobile.Models.Opportunities;
using RalviRix.Mobile.Models.Questionnaires;
using RalviRix.Mobile.Models.Organizations;
using RalviRix.Mobile.Models.Stories;
using RalviRix.Mobile.Models.Discussion;
using RalviRix.Mobile.Models.Content;
using RalviRix.Interfaces.Enums;
using RalviRix.Mobile.Models.Categories;
using System.Globalization;
using System.IO;
using System.Web;
using System.Diagnostics;

using RedCorners;

namespace RalviRix.Mobile.Api.Client
{
    /// <summary>
    /// Holds the session state shared by every call: the base URL, the organization header value
    /// and the current token. A new RestClient is created for each request, so no connection state
    /// is kept between calls.
    /// </summary>
    public class ApiClient
    {
        /// <summary>
        /// Base address given to every RestClient; endpoint paths are relative to it, for example
        /// "v1/categories".
        /// </summary>
        public string ApiUrl { get; private set; }
        /// <summary>
        /// Sent unchanged as the "Organization" header on every request, whether or not anyone is
        /// signed in.
        /// </summary>
        public string Organization { get; private set; }

        /// <summary>
        /// Receives every request line, response summary and swallowed exception; by default it
        /// writes to the console.
        /// </summary>
        public Action<string> Log { get; set; } = s => Console.WriteLine(s);

        /// <summary>
        /// Set by the login, account-creation and reset-password methods only when the server
        /// reports success with a non-blank token, and cleared by LogoutAsync. While it is
        /// non-null, CreateRequest adds "Bearer " plus its AccessToken.
        /// </summary>
        public LoginResultDTO Authorization { get; set; }
        /// <summary>
        /// Called again for every request rather than once, so the headers it returns can change
        /// between calls; each pair is added after the Authorization and Organization headers.
        /// </summary>
        public Func<Dictionary<string, string>> AdditionalHeaders { get; set; }

        public event EventHandler OnLoggedIn;
        public event EventHandler OnBeforeLoggedOut;
        public event EventHandler OnLoggedOut;
        /// <summary>
        /// OnServerError fires for any status other than 200 that is not 401 or 410, and OnSuccess
        /// fires after it for the same response.
        /// </summary>
        public event EventHandler<IRestResponse> OnServerError;
        public event EventHandler<IRestResponse> OnResponse;
        public event EventHandler<IRestResponse> OnSuccess;
        /// <summary>
        /// OnGone and OnUnauthorized fire for 410 and 401; in both cases RequestAsync then returns
        /// null, so callers see no response.
        /// </summary>
        public event EventHandler<IRestResponse> OnGone;
        public event EventHandler<IRestResponse> OnUnauthorized;

        public ApiClient(string apiUrl, string organizationId)
        {
            ApiUrl = apiUrl;
            Organization = organizationId;
        }

        /// <summary>
        /// Treats 200 and 201 as success; a null response, as RequestAsync returns after 401, 410
        /// or an exception, counts as failure.
        /// </summary>
        static bool IsOk(IRestResponse response)
        {
            return response != null && 
                (response.StatusCode == HttpStatusCode.OK 
                || response.StatusCode == HttpStatusCode.Created);
        }

        #region BELVONEX Accounts
        public async Task<LoginResultDTO> SECCLoginAsync(LoginDTO model)
		{
			// Uses the untyped RequestAsync so the raw status can be checked before deserializing.
			var response = await RequestAsync("v1/account/belvonex/login", Method.POST, model);

			// Any status other than 200, including 201, throws. A 401 or 410 reaches this point as
			// a null response, so ApiException is built with null.
			if (response?.StatusCode != HttpStatusCode.OK)
				throw new ApiException(response);

			var result = JsonConvert.DeserializeObject<LoginResultDTO>(response.Content);
			// The token is stored only when the result is Success and AccessToken is not blank;
			// otherwise the result is returned unchanged and the client stays signed out.
			if (result != null && result.Result == LoginResult.Success && !string.IsNullOrWhiteSpace(result.AccessToken))
			{
				this.Authorization = result;
                OnLoggedIn?.Invoke(this, null);
			}

			return result;
		}

        public async Task<LoginResultDTO> LoginRalviRixAsync(LoginDTO model)
        {
            // Sends the fields form-encoded under snake_case names (grant_type, username,
            // password), which AddObject turns into form parameters because of the contentType
            // argument below.
            var response = await RequestAsync("token", Method.POST, new
            {
                grant_type = model.GrantType,
                username = model.UserName,
                password = model.Password
            }, null, "application/x-www-form-urlencoded");

            // Same 200-only rule as the other login methods; any other outcome throws
            // ApiException.
            if (response?.StatusCode != HttpStatusCode.OK)
                throw new ApiException(response);

            var result = JsonConvert.DeserializeObject<LoginResultDTO>(response.Content);
            // Signs in only on Success with a non-blank token; a failed result is still returned
            // to the caller.
            if (result != null && result.Result == LoginResult.Success && !string.IsNullOrWhiteSpace(result.AccessToken))
            {
                this.Authorization = result;
                OnLoggedIn?.Invoke(this, null);
            }

            return result;
        }

        public async Task<LoginResultDTO> LoginWithApple(LoginAppleDTO model)
        {
            // Posts the Apple credential model as JSON, then applies the same status check and
            // sign-in rule as the other logins.
            var response = await RequestAsync("v1/account/apple/login", Method.POST, model);

            if (response?.StatusCode != HttpStatusCode.OK)
                throw new ApiException(response);

            var result = JsonConvert.DeserializeObject<LoginResultDTO>(response.Content);
            if (result != null && result.Result == LoginResult.Success && !string.IsNullOrWhiteSpace(result.AccessToken))
            {
                this.Authorization = result;
                OnLoggedIn?.Invoke(this, null);
            }

            return result;
		}
		public async Task<LoginResultDTO> LoginWithFacebook(LoginFacebookDTO model)
		{
            // Facebook variant of the shared login flow: any status other than 200 throws, and
            // only a Success result with a token signs the client in.
            var response = await RequestAsync("v1/account/fb/login", Method.POST, model);

            if (response?.StatusCode != HttpStatusCode.OK)
                throw new ApiException(response);

            var result = JsonConvert.DeserializeObject<LoginResultDTO>(response.Content);
            if (result != null && result.Result == LoginResult.Success && !string.IsNullOrWhiteSpace(result.AccessToken))
            {
                this.Authorization = result;
                OnLoggedIn?.Invoke(this, null);
            }

            return result;
		}

        public async Task<LoginSMSResultDTO> SECCSMSLoginAsync(LoginSMSDTO model)
		{
            // Returns the deserialized result only; Authorization is not changed, so the client
            // stays signed out after this call.
            return await RequestAsync<LoginSMSResultDTO>("v1/account/belvonex/smslogin", Method.POST, model);
		}

		/// <summary>
		/// Signs the member in as CreateAccountAsync does, when the answer carries a token.
		/// </summary>
		public async Task<CreateAccountResultDTO> SECCCreateAccountAsync(CreateAccountDTO model)
		{
            // Reuses CreateAccountAsync with a different path, so the sign-in-on-token rule
            // applies unchanged.
            return await CreateAccountAsync(model, "v1/account/belvonex/createaccount");
		}

		public async Task<CreateAccountAutologinResultDTO> CreateAccountAsync(CreateAccountDTO model, string path = "v1/account/create")
        {
            // The typed call returns null when the status is not 200 or 201, or when the body
            // cannot be deserialized, and the null check below then skips sign-in.
            var result = await RequestAsync<CreateAccountAutologinResultDTO>(path, Method.POST, model);
            if (result != null && result.IsSuccess && !string.IsNullOrWhiteSpace(result.AccessToken))
            {
                // Builds a LoginResultDTO from the creation result so the rest of the client
                // treats the session the same way as one started by a login; UserId is turned into
                // a string here.
                this.Authorization = new LoginResultDTO
                {
                    AccessToken = result.AccessToken,
                    ErrorMessage = result.ErrorMessage,
                    ExpiresIn = result.ExpiresIn,
                    UserName = result.UserName,
                    UserId = result.UserId.ToString(),
                    Result = LoginResult.Success
                };

                OnLoggedIn?.Invoke(this, null);
            }
            return result;
        }

        public async Task<bool> SECCConfirmEmailAsync(ConfirmEmailDTO model)
		{
			// Returns true on 200 and throws on anything else, so the method never returns false.
			var response = await RequestAsync("v1/account/belvonex/confirmemail", Method.POST, model);

			if (response?.StatusCode != HttpStatusCode.OK)
				throw new ApiException(response);

			return true;
		}

		public async Task<bool> BELVONEXForgotPasswordAsync(ForgotPasswordDTO model)
		{
			// Same rule as the email confirmation above: 200 gives true, and any other status, or
			// a null response, throws ApiException.
			var response = await RequestAsync("v1/account/belvonex/forgotpassword", Method.POST, model);

			if (response?.StatusCode != HttpStatusCode.OK)
				throw new ApiException(response);

			return true;
		}

		#endregion
		public async Task<UserProfileDTO> GetProfileAsync()
        {
            // A GET with no dto, so only the auth, Organization and extra headers go with it; the
            // result is null unless the status is 200 or 201.
            return await RequestAsync<UserProfileDTO>("v1/account/profile");
        }

        public async Task<UserProfileDTO> UpdateProfileAsync(UpdateProfileDTO model)
        {
            return await RequestAsync<UserProfileDTO>("v1/account/update", Method.POST, model);
        }

        public async Task<UserProfileDTO> UpdateProfilePhotoAsync(UpdateProfilePhotoDTO model)
        {
            return await RequestAsync<UserProfileDTO>("v1/account/updatephoto", Method.POST, model);
        }

        public async Task<UserProfileDTO> UpdateTags(UpdateTagsDTO model)
        {
            return await RequestAsync<UserProfileDTO>("v1/account/updatetags", Method.POST, model);
        }

        public async Task<QuestionnaireDTO> GetMemberInfo()
        {
            return await RequestAsync<QuestionnaireDTO>("v1/account/memberinfo");
        }

        /// <summary>
        /// Builds the request with CreateRequest so auth and organization headers are included, but
        /// calls DownloadData directly, so no logging, events or status checks apply. A null guid
        /// leaves an empty path segment, as in "memberinfo//files/a.pdf".
        /// </summary>
        public async Task<byte[]> DownloadFile(Guid? formResponseGuid, string filename)
        {
            var client = new RestClient(ApiUrl);
            var request = CreateRequest($"v1/account/memberinfo/{formResponseGuid}/files/{filename}", Method.GET);
            return client.DownloadData(request);
        }

        public async Task<SimpleApiResultDTO> UpdateMemberInfo(QuestionnaireResponseDTO model)
        {
            // Sends the questionnaire response as a JSON body using PATCH.
            return await RequestAsync<SimpleApiResultDTO>("v1/account/memberinfo", Method.PATCH, model);
        }

        public async Task<FamilyMemberDTO> AddFamilyMemberAsync(AddFamilyMemberDTO model)
        {
            return await RequestAsync<FamilyMemberDTO>("v1/account/family/add", Method.POST, model);
        }
        public async Task<bool> RemoveFamilyMemberAsync(int id)
        {
            // Only the status matters here, so the untyped call is used and reduced to a bool by
            // IsOk.
            var result = await RequestAsync($"v1/account/family/{id}/remove", Method.DELETE);
            return IsOk(result);
        }

        public Task LogoutAsync()
        {
            // Does nothing when no one is signed in, so the logout events are not raised a second
            // time.
            if (Authorization == null)
                return Task.CompletedTask;
            // Handlers attached to OnBeforeLoggedOut still see the old Authorization, because it
            // is cleared only after they run.
            OnBeforeLoggedOut?.Invoke(this, null);
            Authorization = null;
            OnLoggedOut?.Invoke(this, null);
            return Task.CompletedTask;
        }

        public async Task<ForgotPasswordResultDTO> ForgotPassword(ForgotPasswordDTO model)
        {
            return await RequestAsync<ForgotPasswordResultDTO>("v1/account/forgotpassword", Method.POST, model);
        }

		public async Task<VerifyResetPasswordCodeResultDTO> VerifyResetPasswordCode(VerifyResetPasswordCodeDTO model)
		{
            return await RequestAsync<VerifyResetPasswordCodeResultDTO>("v1/account/verifycode", Method.POST, model);
		}

		public async Task<ResetPasswordResultDTO> ResetPassword(ResetPasswordDTO model)
        {
            // On success with a token this signs the user in like a login, but the stored
            // LoginResultDTO has no UserId.
            var result = await RequestAsync<ResetPasswordResultDTO>("v1/account/resetpassword", Method.POST, model);
            if (result != null && result.IsSuccess && !string.IsNullOrWhiteSpace(result.AccessToken))
            {
                this.Authorization = new LoginResultDTO
                {
                    AccessToken = result.AccessToken,
                    ErrorMessage = result.ErrorMessage,
                    ExpiresIn = result.ExpiresIn,
                    UserName = result.UserName,
                    Result = LoginResult.Success
                };

                OnLoggedIn?.Invoke(this, null);
            }
            return result;
        }

        public async Task<RegisterDeviceResultDTO> RegisterDevice(RegisterDeviceDTO model)
        {
            return await RequestAsync<RegisterDeviceResultDTO>("v1/account/registerdevice", Method.POST, model);
        }        
        
        public async Task<RemoveDeviceResultDTO> RemoveDevice(RemoveDeviceDTO model)
        {
            return await RequestAsync<RemoveDeviceResultDTO>("v1/account/unregisterdevice", Method.POST, model);
        }

        public async Task<bool> DeleteAccount()
        {
            // A POST with no body; true only for a 200 or 201 response.
            var result = await RequestAsync("v1/account/permanentlydelete", Method.POST);
            return IsOk(result);
        }

        public async Task<List<CategoryDTO>> GetCategoriesAsync()
        {
            // Uses post-increment, so the first call prints 1 and the second prints 2; this goes
            // to the console, not to Log.
            Console.WriteLine($"Fetching Categories... {categoriesFetchNumber++}");
            return await RequestAsync<List<CategoryDTO>>($"v1/categories");
        }
		int categoriesFetchNumber = 1;
		#region API request implementations
		/// <summary>
		/// The request core. It always finishes without throwing: any exception is logged and
		/// becomes a null return. buildRequest runs before the dto is encoded, so parameters, files
		/// or bodies it adds sit alongside the dto.
		/// </summary>
		public async Task<IRestResponse> RequestAsync(string path, Method method = Method.GET, object dto = null, 
            Action<RestRequest> buildRequest = null, string contentType = null)
        {
            try
            {
                Log($"Request: [/{path}] {method} {path}");

                var client = CreateClient(ApiUrl);
                var request = CreateRequest(path, method);
                // Runs before the header step below; if it attaches files, the Content-Type and
                // Accept headers are skipped.
                buildRequest?.Invoke(request);

                if(dto != null)
                {
                    // For GET, the dto becomes query parameters: it is serialized to JSON and read
                    // back as a dictionary, so only values that reach JSON are sent, and null
                    // values are skipped.
                    if(method == Method.GET)
                    {
                        // Fixed culture, so a double such as 1.5 is written as "1.5" even on
                        // devices whose locale uses a comma.
                        var culture = CultureInfo.GetCultureInfo("en-US");

                        var json = JsonConvert.SerializeObject(dto);
                        var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);


                        foreach (var pair in dic)
                        {

                            if (pair.Value != null)
                            {
                                // Strings are IEnumerable of char, so they are excluded here to
                                // stop each character becoming a parameter. A JSON array such as
                                // Ids [1,2] becomes the repeated parameters Ids=1&Ids=2.
                                if(pair.Value is string == false && pair.Value is System.Collections.IEnumerable e)
                                {
                                    foreach(var item in e)
                                    {
                                        request.AddQueryParameter(pair.Key, item.ToString());
                                    }

                                }
                                else
                                if (pair.Value is DateTime dt)
                                {
                                    request.AddQueryParameter(pair.Key, JsonConvert.SerializeObject(pair.Value).Replace("\"", ""));
                                }
                                else
                                if(pair.Value is DateTimeOffset dtoffset)
                                {
                                    request.AddQueryParameter(pair.Key, JsonConvert.SerializeObject(pair.Value).Replace("\"", ""));
                                }
                                else if (pair.Value is double d)
                                {
                                    request.AddQueryParameter(pair.Key,
                                        d.ToString("G", culture));
                                }
                                else
                                {
                                    // Whole numbers arrive as long and booleans as bool, so they
                                    // use ToString; true is sent as "True".
                                    request.AddQueryParameter(pair.Key, pair.Value.ToString());
                                }
                            }
                        }
                    }
                else if(string.Equals(contentType, "application/x-www-form-urlencoded", StringComparison.InvariantCultureIgnoreCase))
                    {
                        request.AddObject(dto);
                    }
                    else
                    {
                        request.AddJsonBody(dto);
                    }
                }

                // Skipped when files or multipart are in use, so those requests keep their own
                // multipart content type. Otherwise Content-Type and Accept are both set to the
                // same value, which defaults to JSON.
                if (request.Files.Count == 0 && !request.AlwaysMultipartFormData)
                {
                    contentType = contentType ?? "application/json";
                    request.AddHeader("Content-Type", contentType);
                    request.AddHeader("Accept", contentType);
                }

                var watch = new Stopwatch();
                watch.Start();

                try
                {
                    // Raised before any status check, so OnResponse sees every completed response,
                    // including 401 and 410.
                    var result = await client.ExecuteAsync(request);
                    OnResponse?.Invoke(this, result);

                    Log($"[{watch.Elapsed.TotalSeconds}s/{client.BaseUrl}] {request.Method} {result?.ResponseUri?.ToString() ?? path} response ({result.StatusCode}): {result.Content.Head(4096)}\n");

                    // 410 and 401 are handled first and return null. Typed callers therefore get
                    // the default value, and the login methods throw ApiException with a null
                    // response.
                    if (result.StatusCode == HttpStatusCode.Gone)
                    {
                        OnGone?.Invoke(this, result);
                        return null;
                    }

                    if (result.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        OnUnauthorized?.Invoke(this, result);
                        return null;
                    }
                    // Any status other than 200 raises OnServerError, including 201 and 400, and
                    // the response is still returned; OnSuccess fires after it in every such case.
                    if (result.StatusCode != HttpStatusCode.OK)
                        OnServerError?.Invoke(this, result);

                    OnSuccess?.Invoke(this, result);
                    return result;


              }
                catch (Exception ex)
               {
                    Log($"Exception while executing task: {ex}");

                }
                finally
                {
                    watch.Stop();
                }

            }
            catch (Exception ex)
            {
                Log($"Exception while executing task: {ex}");

            }

            return null;
        }

        /// <summary>
        /// Typed wrapper: contentType is passed through, while onfail is used only by
        /// DeserializeResponse.
        /// </summary>
        public async Task<T> RequestAsync<T>(string path, Method method = Method.GET, object dto = null, 
            Action<RestRequest> buildRequest = null, Action onfail = null, string contentType = null)
        {
            var response = await RequestAsync(path, method, dto, buildRequest, contentType);

            return DeserializeResponse<T>(response, onfail);
        }

        /// <summary>
        /// Returns the parsed body only for 200 or 201. onfail runs only for a non-null response
        /// whose status is not 400. For example, a 500 response calls onfail, a 400 or a null
        /// response does not, and a 200 whose body fails to parse does.
        /// </summary>
        public T DeserializeResponse<T>(IRestResponse response, Action onfail = null)
        {
            var result = default(T);
            if (IsOk(response))
            {
                try
                {
                    result = JsonConvert.DeserializeObject<T>(response.Content);
                    return result;
                }
                catch (Exception ex)
                {
                    Log($"RequestAsync deserialization failed: {ex}");
                }
            }
            if (response != null &&
                response.StatusCode != HttpStatusCode.BadRequest)
            {
                onfail?.Invoke();
            }
            return result;
        }

        RestClient CreateClient(string url)
        {
            return new RestClient(url);
        }

        /// <summary>
        /// The Bearer header is added only while Authorization is set. The Organization header is
        /// added on every request, and additional headers are fetched fresh for each request.
        /// </summary>
        RestRequest CreateRequest(string path, Method method)
        {
            var request = new RestRequest(path, method);
            if(Authorization != null)
                request.AddHeader("Authorization", "Bearer " + Authorization.AccessToken);
            request.AddHeader("Organization", Organization);
            if(AdditionalHeaders != null)
            {
                foreach (var header in AdditionalHeaders())
                    request.AddHeader(header.Key, header.Value);
            }
            return request;
        }
        #endregion

        public async Task<PagedListResult<OpportunitySearchResultDTO>> SearchOpportunitiesAsync(OpportunitiesSearchFilters filters = null, int? pageSize = null, int? page = null)
        {
            // This GET passes filters as the dto, so its properties become query parameters; the
            // paging values from buildRequest are added first.
            return await RequestAsync<PagedListResult<OpportunitySearchResultDTO>>($"v1/opportunities", buildRequest: request =>
            {
                if (pageSize.HasValue) request.AddQueryParameter("pageSize", pageSize.ToString());
                if (page.HasValue) request.AddQueryParameter("page", page.ToString());
            }, dto: filters);
        }        
        
        public async Task<PagedListResult<OpportunitySearchResultDTO>> RecommendedOpportunitiesAsync()
        {
            return await RequestAsync<PagedListResult<OpportunitySearchResultDTO>>($"v1/opportunities/recommended");
        }

        public async Task<OpportunityDTO> GetOpportunityAsync(int id)
        {
            return await RequestAsync<OpportunityDTO>($"v1/opportunities/{id}");
        }

        public async Task<List<AccountOpportunityDTO>> GetAccountOpportunitiesAsync(OpportunityDateRange? dateRange = null, 
            DateTime? startDate = null, DateTime? endDate = null, bool? includeFamily = null)
        {
            return await RequestAsync<List<AccountOpportunityDTO>>($"v1/account/opportunities", buildRequest: request =>
            {
                // The enum's ToString gives its member name, and the dates go through ToJsonDate
                // rather than the generic GET encoding.
                if(dateRange.HasValue) request.AddQueryParameter("DateRange", dateRange.ToString());
                if(startDate.HasValue) request.AddQueryParameter("StartDate", startDate.Value.ToJsonDate());
                if(endDate.HasValue) request.AddQueryParameter("EndDate", endDate.Value.ToJsonDate());
                if(includeFamily.HasValue) request.AddQueryParameter("IncludeFamily", includeFamily.ToString());
            });
        }
        
        public async Task<List<OpportunityRegistrationDTO>> GetOpportunityRegistrationsAsync(int id, List<int> userIds = null)
        {
            return await RequestAsync<List<OpportunityRegistrationDTO>>($"v1/account/opportunities/{id}/registrations",
                buildRequest: request => {
                    // Each id is added as its own "userIds" parameter, so [3,4] becomes
                    // userIds=3&userIds=4; a null list adds none.
                    if(userIds != null)
                    {
                        foreach(var userId in userIds)
                        {
                            request.AddQueryParameter("userIds", userId.ToString());
                        }
                    }
                });
        }

        public async Task<OpportunityRegisterResultDTO> RegisterForOpportunityAsync(int id, OpportunityRegisterDTO model, int? userId = null)
        {
            // With userId null the path ends in "register/", so the trailing segment is left empty
            // rather than left out.
            return await RequestAsync<OpportunityRegisterResultDTO>($"v1/opportunities/{id}/register/{userId}",
                Method.POST, model);
        }
        
        public async Task<OpportunityCancelResultDTO> CancelOpportunityRegistrationAsync(int id, int? userId = null)
        {
            // As with registration, a null userId leaves the last path segment empty, as in
            // "v1/opportunities/5/cancel/".
            return await RequestAsync<OpportunityCancelResultDTO>($"v1/opportunities/{id}/cancel/{userId}",
                Method.POST);
        }
        
        public async Task<OpportunityCancelResultDTO> CancelOpportunityRegistrationTimeSlotAsync(int id, int registrationScheduleId)
        {
            return await RequestAsync<OpportunityCancelResultDTO>($"v1/opportunities/{id}/canceltimeslot/{registrationScheduleId}",
                Method.POST);
        }

        public async Task<OpportunityRegisterResultDTO> UpdateUpcomingTimeSlotsAsync(int id, int userId, OpportunityUpdateTimeSlotsDTO model)
        {
            return await RequestAsync<OpportunityRegisterResultDTO>($"v1/opportunities/{id}/updatetimeslots/{userId}",
                Method.POST, dto: model);
        }
        
        public async Task<OpportunityCheckInResultDTO> CheckInAsync(int id, OpportunityCheckInDTO model)
        {
            return await RequestAsync<OpportunityCheckInResultDTO>($"v1/opportunities/{id}/checkIn",
                Method.POST, model);
        }

        public async Task<DiscussionDTO> OpportunityDiscussionAsync(int projectId)
        {
            // The doubled braces put a literal "{projectId}" placeholder into the path, which
            // AddUrlSegment fills: projectId 42 gives "v1/discussion/42".
            return await RequestAsync<DiscussionDTO>($"v1/discussion/{{projectId}}",
                buildRequest: request => {
                    request.AddUrlSegment(nameof(projectId), projectId.ToString());
                });
        }

        public async Task<PagedListResult<CommentWithRepliesDTO>> OpportunityDiscussionCommentsAsync(int projectId, int? page = null, int? pageSize = null)
        {
            return await RequestAsync<PagedListResult<CommentWithRepliesDTO>>($"v1/discussion/{{projectId}}/comments",
                                buildRequest: request => {
                                    request.AddUrlSegment(nameof(projectId), projectId.ToString());
                                    if (page != null)
                                    {
                                        request.AddQueryParameter("page", page.ToString());
                                    }
                                    if (pageSize != null)
                                    {
                                        request.AddQueryParameter("pageSize", pageSize.ToString());
                                    }
                                });
        }
        public async Task<List<CommentWithRepliesDTO>> OpportunityDiscussionPinnedCommentsAsync(int projectId)
        {
            return await RequestAsync<List<CommentWithRepliesDTO>>($"v1/discussion/{{projectId}}/comments/pinned",
                                buildRequest: request => {
                                    request.AddUrlSegment(nameof(projectId), projectId.ToString());
                                });
        }
        public async Task<List<CommentWithRepliesDTO>> OpportunityDiscussionNewCommentsAsync(int projectId, int lastCommentId)
        {
            // Both placeholders are filled by name, so projectId 42 and lastCommentId 9 give
            // "v1/discussion/42/comments/new/9".
            return await RequestAsync<List<CommentWithRepliesDTO>>($"v1/discussion/{{projectId}}/comments/new/{{lastCommentId}}",
                                buildRequest: request => {
                                    request.AddUrlSegment(nameof(projectId), projectId.ToString());
                                    request.AddUrlSegment(nameof(lastCommentId), lastCommentId.ToString());
                                });
        }
        public async Task<CommentWithRepliesDTO> OpportunityDiscussionCommentAsync(int projectId, int commentId)
        {
            return await RequestAsync<CommentWithRepliesDTO>($"v1/discussion/{{projectId}}/comments/{{commentId}}",
                                buildRequest: request => {
                                    request.AddUrlSegment(nameof(projectId), projectId.ToString());
                                    request.AddUrlSegment(nameof(commentId), commentId.ToString());
                                });
        }
        public async Task<SimpleApiResultDTO> PostOpportunityDiscussionCommentAsync(int projectId, string message, int? parentCommentId = null, bool notifyAll = false)
        {
            // dto is null and the body is added in buildRequest, so RequestAsync's own body
            // encoding is skipped and the JSON content type still applies.
            return await RequestAsync<SimpleApiResultDTO>($"v1/discussion/{{projectId}}/comments",
                                Method.POST,
                                buildRequest: request=> {
                                    request.AddUrlSegment("projectId", projectId.ToString());
                                    // notifyAll goes into Notify; parentCommentId null posts a
                                    // top-level comment rather than a reply.
                                    request.AddJsonBody(new AddCommentDTO {
                                        Message = message,
                                        ParentCommentId = parentCommentId,
                                        Notify = notifyAll,
                                    });
                                });
        }
       
        public async Task<SimpleApiResultDTO> DeleteDiscussionCommentAsync(int discussionId, int commentId)
        {
            // Unlike the methods above, the int ids are passed to AddUrlSegment directly rather
            // than as strings.
            return await RequestAsync<SimpleApiResultDTO>($"v1/discussion/{{discussionId}}/comments/{{commentId}}",
                Method.DELETE, buildRequest: request => {
                    request.AddUrlSegment(nameof(discussionId), discussionId);
                    request.AddUrlSegment(nameof(commentId), commentId);
                });
        }    
        public async Task<SimpleApiResultDTO> ToggleDiscussionCommentPinAsync(int discussionId, int commentId)
        {
            // A PUT with no body; the server decides the new pin state, so the call is the same
            // whether it pins or unpins.
            return await RequestAsync<SimpleApiResultDTO>($"v1/discussion/{{discussionId}}/comments/{{commentId}}/togglepin",
                Method.PUT, buildRequest: request => {
                    request.AddUrlSegment(nameof(discussionId), discussionId);
                    request.AddUrlSegment(nameof(commentId), commentId);
                });
        }
        public async Task<SimpleApiResultDTO> DeleteProjectDiscussionAsync(int discussionId)
        {
            return await RequestAsync<SimpleApiResultDTO>($"v1/discussion/{{discussionId}}",
                Method.DELETE, buildRequest: request => {
                    request.AddUrlSegment(nameof(discussionId), discussionId);
                });
        }

		#region Organizations
		public async Task<OrganizationDTO> GetHostOrganizationAsync()
        {
            return await RequestAsync<OrganizationDTO>($"v1/organizations/host");
        }
        
        public async Task<List<OrganizationDTO>> GetOrganizationsAsync()
        {
            return await RequestAsync<List<OrganizationDTO>>($"v1/organizations");
        }
        #endregion

        #region Stories
        public async Task<PagedListResult<StoryDTO>> StoriesAsync(int? projectId = null, int? pageSize = null, int? page = null, int? limit = null)
        {
            // limit is used only when pageSize is null: pageSize null with limit 5 sends
            // pageSize=5, while pageSize 10 with limit 5 sends 10.
            pageSize ??= limit;
            return await RequestAsync<PagedListResult<StoryDTO>>($"v1/stories", buildRequest: request =>
            {
                if (projectId.HasValue) request.AddQueryParameter("projectId", projectId.ToString());
                if (pageSize.HasValue) request.AddQueryParameter("pageSize", pageSize.ToString());
                if (page.HasValue) request.AddQueryParameter("page", page.ToString());
            });
        }

        public async Task<StoryDTO> StoryDetailsAsync(int storyId)
        {
            return await RequestAsync<StoryDTO>($"v1/stories/{{storyId}}", buildRequest: request =>
            {
                request.AddUrlSegment("storyId", storyId);
            });
        }

        public async Task<StoryDTO> PostNewStoryAsync(string title, string message, int? projectId = null, List<StoryImageDTO> mediaArray = null)
        {
            // The body is attached inside buildRequest, so projectId and the media list travel as
            // JSON and not as query parameters.
            return await RequestAsync<StoryDTO>($"v1/stories", Method.POST, buildRequest: request =>
            {
                request.AddJsonBody(new AddStoryDTO
                {
                    Title = title,
                    Message = message,
                    ProjectId = projectId,
                    Media = mediaArray
                });
            });
        }

        public async Task<StoryDTO> UpdateStoryAsync(int storyId, string title, string message, List<StoryImageDTO> mediaArray = null)
        {
            return await RequestAsync<StoryDTO>($"v1/stories/{{storyId}}", Method.PUT, buildRequest: request =>
            {
                request.AddUrlSegment("storyId", storyId);
                // This body sets no ProjectId, so only the title, message and media are sent.
                request.AddJsonBody(new AddStoryDTO
                {
                    Title = title,
                    Message = message,
                    Media = mediaArray
                });
            });
        }
        
        public async Task<StoryImageDTO> PostNewStoryImageAsync(string file)
        {
            return await RequestAsync<StoryImageDTO>($"v1/stories/uploadImage", Method.POST, buildRequest: request =>
            {
                // A value that starts with "/" is treated as a local file path and uploaded as a
                // multipart file, but only if the file exists. A missing file means the POST goes
                // out with no photo and no JSON content type. Any other value is sent as a plain
                // "photolist" parameter.
                if (file.StartsWith("/"))
                {
                    if (File.Exists(file))
                    {
                        request.AddFile("photolist", file);
                    }
                }
                else
                {
                    request.AddParameter("photolist", file);
                }
            });
        }

        public async Task<SimpleApiResultDTO> PostNewCommentAsync(int storyId, string message)
        {
            return await RequestAsync<SimpleApiResultDTO>($"v1/stories/{{storyId}}/comments", Method.POST, buildRequest: request =>
            {
                request.AddUrlSegment("storyId", storyId);
                request.AddJsonBody(new AddCommentDTO
                {
                    Message = message
                });
            });
        }
        
        public async Task<SimpleApiResultDTO> DeleteStoryCommentAsync(int storyId, int commentId)
        {
            // Here storyId is placed into the path directly and only commentId is a placeholder:
            // storyId 7 and commentId 3 give "v1/stories/7/comments/3".
            return await RequestAsync<SimpleApiResultDTO>($"v1/stories/{storyId}/comments/{{commentId}}", Method.DELETE, buildRequest: request =>
            {
                request.AddUrlSegment(nameof(storyId), storyId);
                request.AddUrlSegment(nameof(commentId), commentId);
            });
        }

        public async Task<SimpleApiResultDTO> DeleteStoryAsync(int storyId)
        {
            return await RequestAsync<SimpleApiResultDTO>($"v1/stories/{storyId}", Method.DELETE, buildRequest: request =>
            {
                request.AddUrlSegment(nameof(storyId), storyId);
            });
        }

		#endregion

		public async Task<SimpleApiResultDTO> FlagContentAsync(int contentId, FlaggedContentType type, string reason)
		{
			// dto is null and the flag body is built in buildRequest, so it is sent as JSON with
			// the default content type.
			return await RequestAsync<SimpleApiResultDTO>($"v1/content/flag", Method.POST, null, req =>
			{
				req.AddJsonBody(new ContentFlagDTO
				{
					ContentID = contentId,
					Type = type,
					Reason = reason
				});
			});
		}

		public async Task<SimpleApiResultDTO> BlockContentAsync(int contentId, BlockedContentType type)
		{
			// Built the same way as FlagContentAsync, but the body has no reason field.
			return await RequestAsync<SimpleApiResultDTO>($"v1/content/block", Method.POST, null, req =>
			{
				req.AddJsonBody(new ContentBlockDTO
				{
					ContentID = contentId,
					Type = type
				});
			});
		}
	}
}
