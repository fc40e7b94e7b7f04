/*
 * Wraps an organization record so a list can show it and report which one was picked. ToString
 * gives the name for display, or null when there is no model. SelectCommand passes this item to
 * SelectAction and does nothing when no action is set.
 */
using System;
using RedCorners;
using RedCorners.Models;
using ObreRo.Services;
using ObreRo.Views;
using RestSharp;
using RalviRix.Mobile.Models.Organizations;
using Xamarin.Forms;
using RedCorners.Forms;

namespace ObreRo.ViewModels
{
    public class OrganizationViewModel : RedCorners.Forms.BindableModel
    {
        private OrganizationDTO _model;

        public OrganizationDTO Model
        {
            get { return _model; }
            set { SetProperty(ref _model, value); }
        }

        public OrganizationViewModel(OrganizationDTO model)
        {
            Model = model;
            Status = TaskStatuses.Ready;
        }

        public override string ToString()
        {
            return Model?.Name;
        }

        public Action<OrganizationViewModel> SelectAction;

        [ManualUpdate]
        public Command SelectCommand => new Command(() =>
        {
            SelectAction?.Invoke(this);
        });
    }
}
