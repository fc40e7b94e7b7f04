/*
 * Holds the signed-in user's profile and the tabs of the profile screen. Every assignment to Model
 * goes through LoadModel, which builds a new ProfileEditViewModel from it, sets the avatar and
 * reloads family members. The cached profile is shown first through FetchLocal, and FetchAsync
 * then replaces it with the profile from ProfileDataSource. The screen switches between Profile
 * and EditProfile, and the back button leaves edit mode before anything else happens.
 */
using System;
using System.Threading.Tasks;
using OneAtATime.Common;
using ObreRo.DataSources;
using RedCorners.Forms;
using RedCorners.Models;
using RalviRix.Mobile.Models.Account;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class ProfileViewModel : BindableModel
    {
        UserProfileDTO _model;

        public UserProfileDTO Model
        {
            get => _model;
            set => LoadModel(value);
        }

        /// <summary>
        /// With no model loaded, both names concatenate as empty strings, so the title is a single
        /// space.
        /// </summary>
        public string Title => Model?.FirstName + " " + Model?.LastName;
        public ImageSource Avatar { get; set; }

        public ProfileEditViewModel Edit { get; set; }
        public ProfileFamilyMembersViewModel FamilyMembers { get; set; }

        public int SelectedIndex { get; set; }
        public Tabs Tab
        {
            get => (Tabs)SelectedIndex;
            set
            {
                SelectedIndex = (int)value;
                // The main view model is refreshed as well, since it reads this tab selection for
                // the app-level layout.
                App.Instance.ViewModel.UpdateProperties();
                UpdateProperties();
            }
        }

        public enum Tabs
        {
            Profile,
            EditProfile
        }

        public Command ShowAddMemberCommand => new(() =>
        {
            // The family list is published to the main view model, which hosts the side bar, and
            // each opening starts with an empty add form.
            App.Instance.ViewModel.FamilyMembers = FamilyMembers;

            FamilyMembers.New = new ProfileFamilyMemberViewModel(FamilyMembers);
            FamilyMembers.UpdateTask = () => Task.Run(Refresh);
            FamilyMembers.IsSideBarOpen = true;
        });

        /// <summary>
        /// This only opens a confirmation popup. IsBusy is set only while the popup is set up, not
        /// while the user decides.
        /// </summary>
        public Command DeleteAccountCommand => new(() =>
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                var confirmationViewModel = new ConfirmationPopupViewModel
                {
                    Text = "To delete your account and remove all of your personal information, including any content you have posted, click the confirm button below. If you choose to proceed, all of your information will be removed except for any records required to be kept by applicable law. This action CANNOT BE UNDONE. If you simply wish to sign out, use the Log Out function instead.",
                    Status = TaskStatuses.Success,
                    IsConfirmPopup = true,
                };

                App.Instance.ViewModel.ConfirmationPopupViewModel = confirmationViewModel;

                confirmationViewModel.IsSideBarOpen = true;
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                IsBusy = false;
            }
        });

        public ProfileViewModel()
        {
            FamilyMembers = new ProfileFamilyMembersViewModel();
            // Family changes made through the rows reload the whole profile on a background task.
            FamilyMembers.UpdateTask = () => Task.Run(Refresh);
            FetchLocal();
            Status = TaskStatuses.Success;
        }

        void LoadModel(UserProfileDTO model)
        {
            _model = model;
            // Each new model rebuilds the editor, so any unsaved edits in the previous editor are
            // dropped.
            Edit = new ProfileEditViewModel(this);
            // The model must not be null, because its fields are read directly here.
            Avatar = model.PhotoUrl;
            FamilyMembers.Refresh();
            UpdateProperties();
        }

        public override void Refresh()
            => Task.Run(FetchAsync);

        void FetchLocal()
        {
            var model = ProfileDataSource.Instance.GetLocal();
            if (model is not null)
            {
                Model = model;
            }
        }

        async Task FetchAsync()
        {
            try
            {
                Status = TaskStatuses.Success;
                UpdateProperties();

                var model = await ProfileDataSource.Instance.GetAsync();
                
                if (model is not null)
                {
                    Model = model;
                    FamilyMembers.Refresh();
                }
            }
            finally
            {
                FamilyMembers.Refresh();
                Status = TaskStatuses.Success;
                UpdateProperties();
            }
        }

        public Command LogoutCommand => new(async () =>
{
    // The Facebook sign-out runs only when the platform has registered that service, and the
    // client logout follows in either case.
    var facebookService = DependencyService.Get<IFacebookSignInService>();

    if (facebookService is not null)
    {
        facebookService.SignOut();
    }

    await App.Instance.Client.LogoutAsync();
});

        public Command EditProfileCommand => new(() =>
        {
            // A new editor is created each time so it starts from the current Model rather than
            // from edits left from an earlier visit.
            Edit = new ProfileEditViewModel(this);
            Edit.RefreshCommand.Execute(null);

            Tab = Tabs.EditProfile;
        });

        public override bool OnBack()
        {
            if (Tab == Tabs.EditProfile)
            {
                Tab = Tabs.Profile;
                // Returning true tells the caller the back press was handled by leaving edit mode.
                return true;
            }

            return base.OnBack();
        }

        public Command ShowCommand => new(() =>
        {
            FetchLocal();

            // The cached profile is always shown at once. A remote refresh is skipped when the
            // Profile tab was already the previous tab.
            if (App.Instance.ViewModel.PreviousTab != MainViewModel.Tabs.Profile)
            {
                Refresh();
            }
        }, () =>
        {
            if (App.Instance.IsLoggedIn)
            {
                return true;
            }

            // The can-execute check also opens the login page for signed-out users, so the command
            // itself never runs for them.
            App.Instance.ShowLoginPage();
            return false;
        });
    }
}
