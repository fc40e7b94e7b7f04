/*
 * Shows one organization's details next to a list of opportunities filtered to that organization.
 * Back navigation and the back command are handed to CategoriesViewModel.Instance. The email and
 * website commands open the contact links with the system launcher.
 */
using System;
using RedCorners;
using RedCorners.Models;
using ObreRo.Views;
using RestSharp;
using RalviRix.Mobile.Models.Organizations;
using RalviRix.Mobile.Models.Opportunities;
using Xamarin.Essentials;
using Xamarin.Forms;
using RedCorners.Forms;

namespace ObreRo.ViewModels
{
    public class OrganizationDetailsViewModel : RedCorners.Forms.BindableModel
    {
        public string Title => Model.Name;

        public OrganizationDTO Model { get; private set; }

        public bool HasEmail => Model.ContactEmail.HasValue();

        public bool HasWebsite => Model.Website.HasValue();

        public bool HasEmailOrWebsite => HasEmail || HasWebsite;

        public OpportunitySearchResultsViewModel Opportunities { get; set; } = new OpportunitySearchResultsViewModel();

        /// <summary>
        /// The model must not be null, because the constructor reads its OrganizationId. The list
        /// is created for that organization, and its filters then name the organization as the only
        /// partner.
        /// </summary>
        public OrganizationDetailsViewModel(OrganizationDTO model)
        {
            Model = model;

            Status = TaskStatuses.Ready;

            Opportunities = OpportunitySearchResultsViewModel.FromOrganizationId(model.OrganizationId);

            Opportunities.Filters = new OpportunitiesSearchFilters()
            {
                PartnerOrganizationIds = new int[] { model.OrganizationId }
            };
        }

        /// <summary>
        /// Reloads only the opportunity list; the organization model itself is not fetched again.
        /// </summary>
        public override void Refresh()
        {
            Opportunities.Refresh();
            UpdateProperties();
        }

        [ManualUpdate]
        public override Command GoBackCommand
            => CategoriesViewModel.Instance.GoBackCommand;

        [ManualUpdate]
        public Command EmailCommand => new Command(async () =>
        {
            // Adds the mailto: scheme so the launcher opens a mail app addressed to the contact
            // email.
            await Launcher.TryOpenAsync("mailto:" + Model.ContactEmail);
        });

        [ManualUpdate]
        public Command WebsiteCommand => new Command(async () =>
        {
            await Launcher.TryOpenAsync(Model.Website);
        });

        public override bool OnBack()
        {
            return CategoriesViewModel.Instance.OnBack();
        }
    }
}
