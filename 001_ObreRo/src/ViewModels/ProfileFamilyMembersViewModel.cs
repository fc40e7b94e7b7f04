/*
 * Holds the family-member rows shown on the profile together with the New entry that backs the add
 * form. Refresh loads the profile on a background task and rebuilds every row from its
 * FamilyMembers. UpdateTask is set by the owner and run by rows through TriggerUpdateAsync after
 * they add or remove someone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObreRo.DataSources;
using RedCorners.Forms;
using RedCorners.Models;
using RalviRix.Mobile.Models;
using RalviRix.Mobile.Models.Account;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class ProfileFamilyMembersViewModel : BindableModel
    {
        public List<ProfileFamilyMemberViewModel> Items
        {
            get; set;
        } = new List<ProfileFamilyMemberViewModel>();

        public ProfileFamilyMemberViewModel New
        {
            get; set;
        }

        /// <summary>
        /// This is set by the owning profile view model. When it is null, TriggerUpdateAsync does
        /// nothing.
        /// </summary>
        public Func<Task> UpdateTask;

        public bool IsEmpty => Items.Count == 0;

        public ProfileFamilyMembersViewModel()
        {
            Status = TaskStatuses.Success;
            New = new(this);
        }

        public Command DismissContextMenuCommand => HideSideBarCommand;

        public override void Refresh()
            => Task.Run(FetchAsync);

        async Task FetchAsync()
        {
            var profile = await ProfileDataSource.Instance.GetAsync(true);

            if (profile is not null)
            {
                // The list is replaced as a whole. A null profile leaves the previous rows in
                // place.
                Items = profile.FamilyMembers.Select(x => new ProfileFamilyMemberViewModel(this, x)).ToList();
                UpdateProperties();
            }
        }

        public async Task TriggerUpdateAsync()
        {
            if (UpdateTask is not null)
                await UpdateTask();
        }
    }
}
