/*
 * Backs one family-member entry in two roles. Built with a FamilyMemberDTO, it shows an existing
 * member and can remove them. Built with the parent alone, it is the add form, which moves from
 * the Edit tab to the Success tab after a member is added. After a remove or an add, the parent's
 * TriggerUpdateAsync reloads the profile, and commands guard against repeat taps by checking
 * Status or an isRemoved flag.
 */
using System;
using ObreRo.DataSources;
using RedCorners;
using RedCorners.Forms;
using RedCorners.Models;
using RalviRix.Mobile.Models.Account;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class ProfileFamilyMemberViewModel : BindableModel
    {
        RalviRix.Mobile.Models.Account.FamilyMemberDTO _model;
        /// <summary>
        /// Set after a successful removal, so later taps on this entry's remove command do nothing.
        /// </summary>
        bool isRemoved;

        public RalviRix.Mobile.Models.Account.FamilyMemberDTO Model
        {
            get => _model;
            // Setting Model copies its fields into the editable properties through LoadModel. A
            // null DTO would fail there, because LoadModel reads its fields directly.
            set => LoadModel(value);
        }

        public int SelectedIndex { get; set; }
        public Tabs Tab
        {
            // Tab is stored as an int index following enum order, so Edit is 0 and Success is 1.
            get => (Tabs)SelectedIndex;
            set
            {
                SelectedIndex = (int)value;
                UpdateProperties();
            }
        }

        public enum Tabs
        {
            Edit,
            Success
        }

        public ProfileFamilyMembersViewModel Parent
        {
            get; private set;
        }

        public string FirstName
        {
            get; set;
        }

        public string LastName
        {
            get; set;
        }

        public string Email
        {
            get; set;
        }

        public DateTime? BirthDate { get; set; }

        public ImageSource Avatar
        {
            get; set;
        }

        /// <summary>
        /// MinDate starts at midnight 130 years ago, while MaxDate is the current moment.
        /// </summary>
        public DateTime MinDate => DateTime.Now.Date.AddYears(-130);
        public DateTime MaxDate => DateTime.Now;

        public ProfileFamilyMemberViewModel(ProfileFamilyMembersViewModel parent)
        {
            Parent = parent;
            Status = TaskStatuses.Success;
        }

        public ProfileFamilyMemberViewModel(ProfileFamilyMembersViewModel parent, FamilyMemberDTO dto)
        {
            Parent = parent;
            Model = dto;
            Status = TaskStatuses.Success;
        }

        public Command RemoveCommand
        {
            get
            {
                return new(async () =>
                {
                    // Removal runs only once per entry and only when no other command on it is
                    // working.
                    if (isRemoved || Status != TaskStatuses.Success)
                        return;

                    try
                    {
                        Status = TaskStatuses.Working;
                        UpdateProperties();

                        // The remove call returns a boolean. On false, the entry stays visible and
                        // can be tried again, because isRemoved stays unset.
                        var success = await App.Instance.Client.RemoveFamilyMemberAsync(Model.UserId);

                        if (success)
                        {
                            isRemoved = true;
                            // The parent's update task reloads the profile, which is what actually
                            // drops this entry from the list.
                            await Parent.TriggerUpdateAsync();
                            Parent.UpdateProperties();
                        }
                    }
                    finally
                    {
                        Status = TaskStatuses.Success;
                    }
                });
            }
        }

        public Command AddCommand
        {
            get
            {
                return new(async () =>
                {
                    // Checks run in order and stop at the first failure. For example, a missing
                    // last name alerts about that alone, even if the email is also invalid.
                    if (FirstName.IsNW())
                    {
                        App.Instance.DisplayAlert("Error", "Please enter a First Name.", "OK");
                        return;
                    }
                    if (LastName.IsNW())
                    {
                        App.Instance.DisplayAlert("Error", "Please enter a Last Name.", "OK");
                        return;
                    }
                    if (!Email.IsValidEmail())
                    {
                        App.Instance.DisplayAlert("Error", "Please enter a valid Email.", "OK");
                        return;
                    }
                    if (!BirthDate.HasValue)
                    {
                        App.Instance.DisplayAlert("Error", "Please enter a Birthday.", "OK");
                        return;
                    }

                    try
                    {
                        Status = TaskStatuses.Working;
                        UpdateProperties();

                        // The new member is always added without family-management rights, and the
                        // picked avatar is not sent.
                        var data = new AddFamilyMemberDTO
                        {
                            BirthDate = BirthDate,
                            CanManageFamily = false,
                            Email = Email,
                            FirstName = FirstName,
                            LastName = LastName
                        };

                        var added = await App.Instance.Client.AddFamilyMemberAsync(data);

                        if (added is null)
                        {
                            App.Instance.DisplayAlert("Error", "There was a problem adding a new family member.", "OK");
                            // Returning inside the try still runs the finally block, so Status
                            // goes back to Success after the alert.
                            return;
                        }

                        // The Success tab is shown before the family list reloads, so the
                        // confirmation does not wait on the reload.
                        Tab = Tabs.Success;
                        await Parent.TriggerUpdateAsync();
                    }
                    finally
                    {
                        Status = TaskStatuses.Success;
                        UpdateProperties();
                    }
                });
            }
        }

        public Command AddAnotherCommand
        {
            get
            {
                return new(() =>
                {
                    // Reset changes only the backing values, and the Tab setter's UpdateProperties
                    // then refreshes the cleared fields on screen.
                    Reset();
                    Tab = Tabs.Edit;
                });
            }
        }

        /// <summary>
        /// Finishing closes the parent's side bar rather than anything owned by this entry.
        /// </summary>
        public Command FinishCommand => Parent.DismissContextMenuCommand;

        void Reset()
        {
            FirstName = null;
            LastName = null;
            Email = null;
            BirthDate = null;
            Avatar = null;
        }

        void LoadModel(FamilyMemberDTO model)
        {
            _model = model;
            FirstName = model.FirstName;
            LastName = model.LastName;
            Email = model.Email;
            BirthDate = model.BirthDate;
            Avatar = model.PhotoUrl;
            UpdateProperties();
        }
    }
}
