/*
 * Drives a multi-step login, registration and password-reset screen in which one integer,
 * SelectedIndex (exposed as Tab), picks the step the view shows, and each async command moves it
 * to the next step. Most command handlers run inside WorkAsync, which marks Status as Working,
 * runs the step, turns API errors into alerts and restores Status afterward. Entered fields such
 * as PhoneNumber, UserName, Password and ConfirmationCode are shared by all steps, so the SMS flow
 * fills UserName and then reuses the username/password login with the code as the password. After
 * a successful registration it builds the UserInterests and, when needed, MemberInfo view models
 * and shows the MemberInfo tab, where SaveMemberInfoCommand saves both before navigating back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using OneAtATime.Common;
using OneAtATime.Common.Enums;
using ObreRo.DataSources;
using ObreRo.Enums;
using ObreRo.Models;
using ObreRo.Services;
using RedCorners;
using RedCorners.Forms;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    using Models = RalviRix.Mobile.Models;

    public class LoginViewModel : BindableModel
    {
        /// <summary>
        /// Counts taps on the server toggle for this instance and is never reset, so the fifth tap
        /// and every tap after it call SwitchServer.
        /// </summary>
        int serverToggleClicks = 0;

        #region Other Variables

        /// <summary>
        /// Holds the integer position of the current Tabs value; the private setter means only the
        /// Tab setter changes it.
        /// </summary>
        public int SelectedIndex { get; private set; }

        public Tabs Tab
        {
            // The cast depends on Tabs members keeping their default values, which follow
            // declaration order from zero.
            get => (Tabs)SelectedIndex;
            set
            {
                // Reselecting the current tab returns early, so it neither clears the password
                // fields nor raises notifications.
                if (SelectedIndex == (int)value)
                    return;
                // Moving to any step except MemberInfo clears the passwords and the not-found
                // flag, so the next step starts empty; moving to MemberInfo keeps them.
                if (value != Tabs.MemberInfo)
                {
                    this.IsAccountNotFound = false;
                    this.Password = null;
                    this.Password2 = null;
                }
                SelectedIndex = (int)value;
                // SelectedIndex is a plain auto-property and raises nothing itself, so the refresh
                // is left to UpdateProperties.
                UpdateProperties();
                RaisePropertyChanged(nameof(ShowLogo));
            }
        }

        /// <summary>
        /// Member order is the SelectedIndex each step maps to, so inserting or reordering members
        /// shifts every later step's index.
        /// </summary>
        public enum Tabs
        {
            PhoneNumber,
            NumberNotFound,
            UserPass,
            ConfirmationCode,
            Register,
            RegisterSuccessful,
            UserPass2,
            ResetPassword1,
            ResetPassword2,
            ResetPassword3,
            MemberInfo
        }

        public bool ShowLogo => false;

        public MemberInfoViewModel MemberInfo { get; private set; }
        public UserInterestsViewModel UserInterests { get; private set; }

        public string PhoneNumber { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Password2 { get; set; }
        public string ConfirmationCode { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool IsAccountNotFound { get; set; }

        /// <summary>
        /// Recomputed on each read, this allows birthdays up to 130 years before the current
        /// moment.
        /// </summary>
        public DateTime MinimumDate => DateTime.Now.AddYears(-130);
        public DateTime MaximumDate => DateTime.Now;

        DateTime? _birthday;
        /// <summary>
        /// Unlike Birthday, this setter stores the value without raising any change notification.
        /// </summary>
        public DateTime? BirthdayNullable { get => _birthday; set => _birthday = value; }

        public DateTime Birthday
        {
            // When no birthday is set the getter reports today's date, while BirthdayNullable
            // stays null.
            get => _birthday ?? DateTime.Now.Date;
            set
            {
                // A value less than two days before now counts as "no birthday". For example, a
                // picker left on today's date at 10:00 gives about 0.42 days, so _birthday becomes
                // null; a date three days back gives 3 days and is stored.
                if ((DateTime.Now - value).TotalDays < 2)
                    _birthday = null;
                else
                    _birthday = value;
                RaisePropertyChanged(nameof(Birthday));
                RaisePropertyChanged(nameof(BirthdayNullable));
                RaisePropertyChanged(nameof(BirthdayText));
            }
        }

        /// <summary>
        /// Yields null when no birthday is stored, so a bound label shows nothing.
        /// </summary>
        public string BirthdayText => BirthdayNullable?.ToString("MM / dd / yyyy");

        /// <summary>
        /// Read on every access: true only when the Profile tab is enabled and the locally stored
        /// organization has published member questions.
        /// </summary>
        public bool OrganizationHasMemberQuestions =>
            AppConfig.EnabledTabs.Contains(AppTab.Profile) &&
            HostOrganizationDataSource.Instance.GetLocal().HasPublishedMemberInfoQuestions;

        private bool _tcAccepted;

        public bool TcAccepted { get => _tcAccepted; set => SetProperty(ref _tcAccepted, value); }

        /// <summary>
        /// Called after a successful password, Apple or Facebook login, and on back after an
        /// account was created; when it is null, the password login falls back to
        /// CheckUserProfileProgress.
        /// </summary>
        public System.Action LoginSuccessAction;

        /// <summary>
        /// Set once registration succeeds; OnBack then treats leaving the screen as a successful
        /// login.
        /// </summary>
        bool _isAccountSuccessfullyCreated;

        #endregion

        #region Constructors

        public LoginViewModel()
        {
            // Starts as Done so the view does not appear busy before any command runs.
            Status = RedCorners.Models.TaskStatuses.Done;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read builds a new Command; the username is cleared so the username/password step
        /// opens empty.
        /// </summary>
        public Command ShowLoginWithUserNameCommand
        {
            get { return new Command(() =>
            {
                this.UserName = null;
                Tab = Tabs.UserPass;
            }); }
        }

        public Command ShowLoginWithPhoneNumberCommand
        {
            get
            {
                return new Command(() =>
                {
                    this.PhoneNumber = null;
                    Tab = Tabs.PhoneNumber;
                });
            }
        }

        public Command ShowRegisterCommand
        {
            get
            {
                return new Command(() =>
                {
                    Tab = Tabs.Register;
                });
            }
        }

        /// <summary>
        /// Picks the login path from the current step; on any other step the work is empty, but
        /// WorkAsync still sets Status to Working and back.
        /// </summary>
        public Command LoginCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await WorkAsync(async () =>
                    {
                        if (Tab == Tabs.UserPass || Tab == Tabs.UserPass2)
                            await LoginWithUserPassAsync();
                        else if (Tab == Tabs.ConfirmationCode)
                            await LoginWithConfirmationCodeAsync();
                    });
                });
            }
        }

        public Command CreateAccountCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await WorkAsync(CreateAccountAsync);
                });
            }
        }


        public Command SendCodeCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await WorkAsync(SendCodeAsync);
                });
            }
        }

        public Command ToggleTcCommand
        {
            get
            {
                return new Command(() =>
                {
                    ToggleTc();
                });
            }
        }

        public Command OpenTcCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await WorkAsync(OpenTc);
                });
            }
        }

        /// <summary>
        /// Resending repeats the full SMS request through SendCodeAsync, so it can also change the
        /// current step.
        /// </summary>
        public Command ResendCodeCommand => SendCodeCommand;

        public Command ConfirmEmailCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await WorkAsync(ConfirmEmailAsync);
                });
            }
        }

        public Command FinishCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Returning to the phone step also clears the passwords and the not-found flag
                    // through the Tab setter.
                    this.Tab = Tabs.PhoneNumber;
                });
            }
        }

        #endregion

        #region Functions

        public override bool OnBack()
        {
            // On the path through GoToUserProfileDetails, UserInterests is created before the tab
            // becomes MemberInfo, so back is forwarded to it.
            if(Tab == Tabs.MemberInfo)
            {
                this.UserInterests.OnBack();
            }
            // After registration, leaving the screen runs the success callback, if any, before the
            // base back handling.
            if (_isAccountSuccessfullyCreated)
            {
                LoginSuccessAction?.Invoke();
            }
            return base.OnBack();
        }

        async Task LoginWithUserPassAsync()
        {
            if (UserName.IsNW() || Password.IsNW())
            {
                 App.Instance.DisplayAlert("Error", "Please enter your username and password.", "OK");
                return;
            }


            try
            {
                Models.LoginResultDTO loginResult = null;

                // The ConfirmationCode step takes the SECCLoginAsync path because
                // LoginWithConfirmationCodeAsync reuses this method with the code as the password;
                // UserPass2 uses LoginRalviRixAsync. On any other step loginResult stays null and
                // the "Could not log in." alert is shown.
                if (Tab == Tabs.UserPass || Tab == Tabs.ConfirmationCode)
                {
                    loginResult = await App.Instance.Client.SECCLoginAsync(new Models.LoginDTO { UserName = UserName, Password = Password });
                }
                else if (Tab == Tabs.UserPass2)
                {
                    loginResult = await App.Instance.Client.LoginRalviRixAsync(new Models.LoginDTO { UserName = UserName, Password = Password });
                }

                if (loginResult == null)
                {
                    App.Instance.DisplayAlert("Error", "Could not log in.", "OK");
                    return;
                }

                // Branches are exclusive, so a reset-password result only switches to
                // RegisterSuccessful and the method ends; a result matching none of the three
                // branches ends with no alert.
                if(loginResult.Result == Models.LoginResult.ResetPassword)
                {
                    Tab = Tabs.RegisterSuccessful;
                }
                else if (loginResult.Result == Models.LoginResult.InvalidCredentials)
                {
                    IsAccountNotFound = true;
                    return;
                }
                else if (loginResult.Result == Models.LoginResult.Success)
                {
                    // On success the screen navigates back first, then refreshes the profile from
                    // the server, then runs either the callback or the profile progress check.
                    GoBackCommand.Execute(null);
                    await ProfileDataSource.Instance.GetRemoteAsync();
                    if (LoginSuccessAction != null)
                        LoginSuccessAction();
                    else
                        await App.Instance.ViewModel.CheckUserProfileProgress(true);
                }

            }
            catch (RalviRix.Mobile.Api.Client.ApiException ex)
            {
                // An "invalid_grant" message is handled like invalid credentials; any other
                // ApiException is rethrown so WorkAsync shows it.
                if (ex.Message.Contains("invalid_grant"))
                {
                    IsAccountNotFound = true;
                    return;
                }
                throw;
            }
        }

        async Task SendCodeAsync()
        {
            if (PhoneNumber.IsNW())
            {
                App.Instance.DisplayAlert("Error", "Please enter your phone number.", "OK");
                return;
            }

            Models.LoginSMSResultDTO loginSMSResult = await App.Instance.Client.SECCSMSLoginAsync(new Models.LoginSMSDTO { PhoneNumber = PhoneNumber });
            if (loginSMSResult == null)
                return;

            // This branch does not return. A ResetPassword result moves to UserPass, which clears
            // the not-found flag, then fails the Success check below, so the alert shows the
            // result message and IsAccountNotFound is set back to true.
            if (loginSMSResult.Result == Models.LoginSMSResult.ResetPassword)
            {
                Tab = Tabs.UserPass;
            }
            else if (loginSMSResult.Result == Models.LoginSMSResult.InvalidPhoneNumber)
            {
                // An unknown number goes to the NumberNotFound step with no alert.
                Tab = Tabs.NumberNotFound;
                return;
            }

            if (loginSMSResult.Result != Models.LoginSMSResult.Success)
            {
                App.Instance.DisplayAlert("Error", loginSMSResult.Message, "OK");
                IsAccountNotFound = true;
                return;
            }

            // The username comes back from the SMS request so that the later code login has a
            // username to pair with the code.
            UserName = loginSMSResult.UserName;
            Tab = Tabs.ConfirmationCode;
        }

        async Task LoginWithConfirmationCodeAsync()
        {
            // The code becomes the password; since the current step is ConfirmationCode,
            // LoginWithUserPassAsync sends it through SECCLoginAsync.
            Password = ConfirmationCode;
            await LoginWithUserPassAsync();
        }

        async Task CreateAccountAsync()
        {
            if (CheckAccountValidation())
            {
                // On success RegisterUserAsync first switches to RegisterSuccessful;
                // GoToUserProfileDetails then moves on to MemberInfo.
                var success = await RegisterUserAsync();
                if (success)
                {
                    _isAccountSuccessfullyCreated = true;
                    await GoToUserProfileDetails();
                }
            }
        }

        async Task GoToUserLifeplan()
        {
            if (OrganizationHasMemberQuestions)
            {
                MemberInfo = new MemberInfoViewModel();
                await MemberInfo.RefreshAsync();
                if (MemberInfo.Questionnaire != null && MemberInfo.Questionnaire.Questions?.Count > 0)
                {
                    Tab = Tabs.MemberInfo;
                }
            }

        }

        async Task<bool> RegisterUserAsync()
        {
            if (!CheckAccountValidation())
                return false;

            // An unset birthday reaches the server as today's date. SpecifyKind only relabels the
            // value as UTC without shifting it, so a local 1990-05-01 00:00 is sent as 1990-05-01
            // 00:00Z.
            var createAccount = new Models.Account.CreateAccountDTO
            {
                Birthdate = DateTime.SpecifyKind(this.Birthday, DateTimeKind.Utc),
                EmailAddress = this.Email,
                FirstName = this.FirstName,
                LastName = this.LastName,
                MobileNumber = this.PhoneNumber,
                Username = this.UserName,
                Password = this.Password
            };

            var response = await App.Instance.Client.SECCCreateAccountAsync(createAccount);
            if(response != null && response.IsSuccess)
            {
                Tab = Tabs.RegisterSuccessful;
                return true;
            }

            // A null response shows the alert with a null message.
            App.Instance.DisplayAlert("Error", response?.ErrorMessage, "OK");

            return false;
        }

        /// <summary>
        /// Checks run in order (password present, passwords equal, terms accepted); the first
        /// failure alerts and returns false.
        /// </summary>
        bool CheckAccountValidation()
        {
            if (Password == null || Password.IsNW())
            {
                App.Instance.DisplayAlert("Error", "Please enter a password.", "OK");
                return false;
            }
            else if (Password != Password2)
            {
                App.Instance.DisplayAlert("Error", "Passwords mismatch. Please enter them again.", "OK");
                return false;
            }
            else if (!TcAccepted)
            {
                App.Instance.DisplayAlert("Error", "You need to accept Terms and Conditions", "OK");
                return false;
            }

            return true;
        }


        async Task ConfirmEmailAsync()
        {
            // A false result leaves the step unchanged and shows no alert.
            var success = await App.Instance.Client.SECCConfirmEmailAsync(new Models.ConfirmEmailDTO { Code = ConfirmationCode });
            if(success)
            {
                App.Instance.DisplayAlert("Success", "Email Confirmed Successfully", "OK");
                Tab = Tabs.UserPass;
            }
        }

        async Task OpenTc()
        {
            // Any launch failure is caught, so the command completes without an alert.
            try
            {
                await Xamarin.Essentials.Launcher.OpenAsync("https://www.service-provider.example/terms");
            }
            catch (Exception)
            {
            }
        }

        void ToggleTc()
        {
            TcAccepted = !TcAccepted;
        }

        #endregion


        #region WorkAsync

        /// <summary>
        /// Wraps each command step: Status becomes Working before the step and is restored in
        /// finally, so the view updates even when the step throws.
        /// </summary>
        async Task WorkAsync(Func<Task> t)
        {
            try
            {
                Status = RedCorners.Models.TaskStatuses.Working;
                UpdateProperties();
                await t();
            }
            catch (RalviRix.Mobile.Api.Client.ApiException ex)
            {
                // Only ApiException is caught here; any other exception leaves the async command
                // unhandled after finally runs.
                HandleApiException(ex);
            }
            finally
            {
                // Resets only a status still at Working, so a different status set during the step
                // is kept.
                if (Status == RedCorners.Models.TaskStatuses.Working)
                    Status = RedCorners.Models.TaskStatuses.Done;
                UpdateProperties();
            }
        }


        static void HandleApiException(RalviRix.Mobile.Api.Client.ApiException exception)
        {
            // Shows the whole exception text, stack trace included, in the alert.
            App.Instance.DisplayAlert("Error", exception.ToString(), "OK");
        }

        public Command ServerToggleCommand
        {
            get
            {
                return new Command(() =>
                {
                    serverToggleClicks++;
                    if (serverToggleClicks >= 5)
                        App.Instance.SwitchServer();
                });
            }
        }

        public bool IsQA => !Vars.UseProductionServer;

        public Command ForgotPasswordCommand => new Command(() =>
        {
            Tab = Tabs.ResetPassword1;
        });

        public Command ResetPasswordSendCodeCommand => new Command(async () =>
        {
            await WorkAsync(ResetPasswordSendCodeAsync);
        });

        /// <summary>
        /// Needs a non-blank email. A null result stops silently, a failure shows the server
        /// message, and success moves to the code step.
        /// </summary>
        async Task ResetPasswordSendCodeAsync()
        {
            if (string.IsNullOrWhiteSpace(Email))
            {
                App.Instance.DisplayAlert("Error", "Please enter your email address.", "OK");
                return;
            }

            var result = await App.Instance.Client.ForgotPassword(new Models.ForgotPasswordDTO { EmailAddress = Email });

            if (result == null)
                return;

            if (!result.IsSuccess)
            {
                App.Instance.DisplayAlert("", result.ErrorMessage, "OK");
                return;
            }

            Tab = Tabs.ResetPassword2;
        }

        public Command ResetPasswordConfirmCodeCommand => new Command(async () =>
        {
            await WorkAsync(ResetPasswordConfirmCodeAsync);
        });

        async Task ResetPasswordConfirmCodeAsync()
        {
            // The code must be exactly six characters after a blank check: "12345" is rejected and
            // "123456" accepted; the characters themselves are not checked.
            if (string.IsNullOrWhiteSpace(ConfirmationCode) || ConfirmationCode.Length != 6)
            {
                App.Instance.DisplayAlert("Error", "Please enter the confirmation code.", "OK");
                return;
            }

            var result = await App.Instance.Client.VerifyResetPasswordCode(new Models.VerifyResetPasswordCodeDTO { Code = ConfirmationCode });

            if (result == null)
                return;

            if (!result.IsSuccess)
            {
                App.Instance.DisplayAlert("", result.ErrorMessage, "OK");
                return;
            }

            // ConfirmationCode stays in its field when moving to ResetPassword3, because the Tab
            // setter clears only passwords and the not-found flag; the final step sends it again.
            Tab = Tabs.ResetPassword3;
        }

        public Command ResetPasswordFinishCommand => new Command(async () =>
        {
            await WorkAsync(ResetPasswordFinishAsync);
        });

        async Task ResetPasswordFinishAsync()
        {
            // The same empty and match checks as registration, without the terms check.
            if (Password.IsNW())
            {
                App.Instance.DisplayAlert("Error", "Please enter a password.", "OK");
                return;
            }

            if(Password != Password2)
            {
                App.Instance.DisplayAlert("Error", "Passwords mismatch. Please enter them again.", "OK");
                return;
            }

            var result = await App.Instance.Client.ResetPassword(new Models.ResetPasswordDTO { Code = ConfirmationCode, NewPassword = Password });

            if (result == null)
                return;

            if (result.IsSuccess)
            {
                // Success only navigates back, with no message.
                GoBackCommand.Execute(null);
                return;
            }

            App.Instance.DisplayAlert("Error", result.ErrorMessage, "OK");
        }


        #endregion

        #region Sign In With Apple

        public bool ShowSignInWithApple
        {
            get
            {
                if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS)
                {
                    return false;
                }

                return false;
            }
        }

        public Command SignInWithAppleCommand => new Command(async () =>
        {
            await WorkAsync(SignInWithApple);
        });

        /// <summary>
        /// Uses the platform Apple sign-in service; a non-empty UserId is required before the
        /// server login. Result handling matches the password login, except that success neither
        /// refreshes the profile nor falls back to the profile progress check.
        /// </summary>
        async Task SignInWithApple()
        {
            try
            {
                var signInService = Xamarin.Forms.DependencyService.Get<IAppleSignInService>();
                var account = await signInService.SignInAsync(Vars.AppleSignInWebAuthUrl);

                if (!string.IsNullOrEmpty(account?.UserId))
                {
                    var loginResult = await App.Instance.Client.LoginWithApple(new Models.LoginAppleDTO
                    {
                        AppleId = account.UserId,
                        Token = account.AccessToken,
                        Name = account.Name,
                        Email = account.Email
                    });

                    if (loginResult == null)
                    {
                        App.Instance.DisplayAlert("Error", "Could not log in.", "OK");
                        return;
                    }

                    if (loginResult.Result == RalviRix.Mobile.Models.LoginResult.ResetPassword)
                    {
                        Tab = Tabs.RegisterSuccessful;
                        return;
                    }
                    else if (loginResult.Result == RalviRix.Mobile.Models.LoginResult.InvalidCredentials)
                    {
                        IsAccountNotFound = true;
                        return;
                    }
                    else if (loginResult.Result == RalviRix.Mobile.Models.LoginResult.Success)
                    {
                        GoBackCommand.Execute(null);
                        LoginSuccessAction?.Invoke();
                        return;
                    }
                }
                else
                {
                    App.Instance.DisplayAlert("", "Failed to sign in with apple.  Make sure you are signed into your device.", "OK");
                }
            }
            catch (RalviRix.Mobile.Api.Client.ApiException ex)
            {
                // A rethrow from this catch is not caught by the general catch below, so it
                // reaches WorkAsync and is shown there.
                if (ex.Message.Contains("invalid_grant"))
                {
                    IsAccountNotFound = true;
                    return;
                }
                throw;
            }
            catch (Exception)
            {
                // Any other failure, the sign-in service included, ends with a generic alert.
                App.Instance.DisplayAlert("", "Failed to sign in with apple", "OK");
            }

        }

        #endregion

        #region Sign In with Facebook

        public bool ShowSignInWithFacebook
        {
            get
            {
                return false; // Don't show for now
            }
        }

        public Command SignInWithFacebookCommand => new Command(async () =>
        {
            await WorkAsync(SignInWithFacebook);
        });

        async Task SignInWithFacebook()
        {
            try
            {
                var signInService = Xamarin.Forms.DependencyService.Get<IFacebookSignInService>();
                var response = await signInService.SignInAsync();

                // Both the account Id and its Token must be present; if either is missing, control
                // reaches the alert below.
                if (!string.IsNullOrEmpty(response?.FacebookAccount?.Id))
                {
                    if(!string.IsNullOrEmpty(response?.FacebookAccount?.Token))
                    {
                        var loginResult = await App.Instance.Client.LoginWithFacebook(new Models.LoginFacebookDTO
                        {
                            FacebookId = response.FacebookAccount.Id,
                            AccessToken = response.FacebookAccount.Token
                        });

                        if (loginResult == null)
                        {
                            App.Instance.DisplayAlert("Error", "Could not log in.", "OK");
                            return;
                        }

                        if (loginResult.Result == RalviRix.Mobile.Models.LoginResult.ResetPassword)
                        {
                            Tab = Tabs.RegisterSuccessful;
                            return;
                        }
                        else if (loginResult.Result == RalviRix.Mobile.Models.LoginResult.InvalidCredentials)
                        {
                            IsAccountNotFound = true;
                            return;
                        }
                        else if (loginResult.Result == RalviRix.Mobile.Models.LoginResult.Success)
                        {
                            GoBackCommand.Execute(null);
                            LoginSuccessAction?.Invoke();
                            return;
                        }
                        // A result matching none of the branches returns with no alert.
                        return;
                    }
                }


                // Reached only when the Id or the Token is missing; with a null response only the
                // fixed text is shown.
                App.Instance.DisplayAlert("", "Failed to sign in with facebook. " + response?.ErrorMessage, "OK");
                return;
            }
            catch (RalviRix.Mobile.Api.Client.ApiException ex)
            {
                // Same handling as the Apple login: any other ApiException escapes to WorkAsync.
                if (ex.Message.Contains("invalid_grant"))
                {
                    IsAccountNotFound = true;
                    return;
                }
                throw;
            }
            catch (Exception ex)
            {
                App.Instance.DisplayAlert("", "Error signing in with facebook. " + ex.Message, "OK");
            }
        }

        #endregion


        #region Member Info

        /// <summary>
        /// Manages Status directly instead of going through WorkAsync. Member answers are saved
        /// only when the organization has questions, and user interests are always saved afterward.
        /// </summary>
        public Command SaveMemberInfoCommand
        {
            get
            {
                return new Command(async () =>
                {
                    this.Status = RedCorners.Models.TaskStatuses.Working;
                    bool successUpdateMemberInfo = true;
                    if (this.OrganizationHasMemberQuestions)
                    {
                        // Failed validation sets Status to Error and returns before anything is
                        // saved, interests included.
                        if(!await this.MemberInfo.Validate())
                        {
                            this.Status = RedCorners.Models.TaskStatuses.Error;
                            return;
                        }            
                        // On success the questionnaire leaves edit mode; on failure the flag below
                        // is cleared, but interests are still saved.
                        var res = await App.Instance.Client.UpdateMemberInfo(await this.MemberInfo.Questionnaire.ToResponseAsync());
                        if(res != null && res.IsSuccess)
                        {
                            this.MemberInfo.Questionnaire.IsEditMode = false;
                            UpdateProperties();
                        }
                        else
                        {
                            successUpdateMemberInfo = false;
                        }
                    }

                    bool userInterestSuccess = await UserInterests.SaveUserInterestsAsync();

                    // Both saves must succeed before the home progress view is refreshed and the
                    // screen goes back; otherwise an error toast is sent.
                    if (successUpdateMemberInfo && userInterestSuccess)
                    {
                        UpdateProperties();
                        App.Instance.ViewModel.Home.UpdateProfileProgressStatusView();
                        GoBackCommand.Execute(null);
                    }
                    else
                    {
                        EventAggregatorService.Instance.SendMessage(new ToastEventModel {
                            Title = "Member info could not be saved.",
                            Description = "An error occurred. Please try again.",
                            Type = ToastType.Error,
                            Icon = "times.png"
                        });
                    }

                    // Reached on both the success and toast paths, but not after failed
                    // validation, which returns early and keeps Error.
                    this.Status = RedCorners.Models.TaskStatuses.Done;
                });
            }
        }


        private void UserInterests_Close(object sender, EventArgs e)
        {
            // Routes the editor's close to OnBack, which after registration runs
            // LoginSuccessAction.
            this.OnBack();
        }

        async Task GoToUserProfileDetails()
       {
            // Builds the interests editor as a sidebar modal and subscribes Close, Saved and
            // DoLater, so every way out of the editor leads back.
            this.UserInterests = new UserInterestsViewModel();
            this.UserInterests.EditorType = UserInterestsViewModel.EditorTypes.SidebarModal;
            this.UserInterests.Close += UserInterests_Close;
            await this.UserInterests.FetchAsync();
            this.UserInterests.Saved += (sender, e) =>
            {
                this.GoBackCommand.Execute(null);
            };
            this.UserInterests.DoLater += (sender, e) =>
            {                
                this.GoBackCommand.Execute(null);
            };


            await this.UserInterests.FetchAsync();


            // MemberInfo is built only when the organization has member questions, but the step
            // switches to MemberInfo in every case; as the target is MemberInfo, the password
            // fields are kept.
            if (this.OrganizationHasMemberQuestions)
            {
                this.MemberInfo = new MemberInfoViewModel();
                await MemberInfo.RefreshAsync();
            }
            this.Tab = Tabs.MemberInfo;
        }

        #endregion
    }
}
