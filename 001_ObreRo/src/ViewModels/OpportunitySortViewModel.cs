/*
 * Drives a sidebar for choosing how search results are sorted. It shows five fixed items, and only
 * one can be selected at a time. Load sets the selection to match the search results' current sort
 * and registers a back-button listener. Apply copies the selection to the search results and Reset
 * clears it; both then rerun the filter update. Cancel, Reset and Apply all end by reloading the
 * selection and closing the sidebar.
 */
using RedCorners.Forms;
using RalviRix.Mobile.Api.Client;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class OpportunitySortViewModel : BindableModel
    {
        public class SortItem : BindableModel
        {
            bool _isSelected;

            public SortItem(SortOpportunitiesBy sortBy, string name)
            {
                SortBy = sortBy;
                Name = name;
            }
            public SortOpportunitiesBy SortBy { get; private set; }
            public string Name { get; private set; }
            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    // Raising a change only on a real change keeps the exclusive-selection handler
                    // from running again for values that did not change.
                    if (_isSelected != value)
                    {
                        _isSelected = value;
                        UpdateProperties();
                    }
                }
            }

            /// <summary>
            /// The sort model clears the other items when one is selected.
            /// </summary>
            [ManualUpdate]
            public Command SelectedCommand => new Command(() =>
            {
                // Tapping an item that is already selected does nothing. This command never
                // deselects, so once an item is chosen, one item stays selected.
                if (IsSelected != true)
                {
                    // Set IsSelected to force UI updates
                    IsSelected = true;
                }
            });
        }

        OpportunitySearchResultsViewModel _searchResultsViewModel;
        ObservableCollection<SortItem> _items = new ObservableCollection<SortItem>();
        public ObservableCollection<SortItem> Items
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Gives the SortBy of the first selected item, or null if no item is selected.
        /// </summary>
        public SortOpportunitiesBy? SortedBy
        {
            get
            {
                return _items
                    .Where(x => x.IsSelected)
                    .FirstOrDefault()?.SortBy;
            }
        }

        public OpportunitySortViewModel(OpportunitySearchResultsViewModel searchResultsViewModel)
        {
            this._searchResultsViewModel = searchResultsViewModel;

            _items.Add(new SortItem(SortOpportunitiesBy.Recommended, "Recommended"));
            _items.Add(new SortItem(SortOpportunitiesBy.Newest, "Newest"));
            _items.Add(new SortItem(SortOpportunitiesBy.Popular, "Popular"));
            _items.Add(new SortItem(SortOpportunitiesBy.Upcoming, "Upcoming"));
            // The order of these calls sets the order in which the items are shown.
            _items.Add(new SortItem(SortOpportunitiesBy.Random, "Random"));
            // One sort at a time: selecting an item clears the others.
            foreach (var item in _items)
                item.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(SortItem.IsSelected) && item.IsSelected) foreach (var other in _items.Where(x => x != item)) other.IsSelected = false; };

            Load();
        }

        private void Load()
        {
            // Hide sidebar on back-key hook
            if (App.Instance.ViewModel?.BackButtonListeners?.Contains(BackButtonListener) != true)
            {
                App.Instance.ViewModel?.BackButtonListeners?.Add(BackButtonListener);
            }

            // If no item matches this value, the current selection is left as it is. If one
            // matches, selecting it clears the others through the handler above.
            var sortBy = _searchResultsViewModel.SortByWithDefault;
            var sortItem = _items.Where(item => item.SortBy == sortBy).FirstOrDefault();
            if (sortItem != null)
            {
                sortItem.IsSelected = true;
            }
        }

        bool BackButtonListener()
        {
            bool ret = false;

            // Pressing back while the sidebar is open closes it and reports the press as handled.
            // Otherwise the method returns false.
            if (IsSideBarOpen)
            {
                ret = OnBack();
            }

            // The sidebar state is checked again after OnBack, so the listener can remove itself
            // on the same press that closed the sidebar. Load adds it again the next time it runs.
            if (!IsSideBarOpen)
            {
                // Unhook
                App.Instance.ViewModel.BackButtonListeners.Remove(BackButtonListener);
            }
            return ret;
        }

        [ManualUpdate]
        public Command CancelCommand => new Command(() =>
        {
            // Reselects the item that matches the search results' unchanged sort, which throws
            // away the choice the user had not applied.
            Load();
            OnBack();
        });

        [ManualUpdate]
        public Command ResetCommand => new Command(() =>
        {
            // SortBy is set to null first, so Load afterwards selects whatever SortByWithDefault
            // now returns.
            _searchResultsViewModel.SortBy = null;
            _searchResultsViewModel.OnFilterUpdate(_searchResultsViewModel.Filters);

            Load();
            OnBack();
        });

        [ManualUpdate]
        public Command ApplyCommand => new Command(() =>
        {
            // This can pass null when no item is selected.
            _searchResultsViewModel.SortBy = SortedBy;
            _searchResultsViewModel.OnFilterUpdate(_searchResultsViewModel.Filters);

            Load();
            OnBack();
        });

        /// <summary>
        /// Always reports the back action as handled.
        /// </summary>
        public override bool OnBack()
        {
            HideSideBarCommand.Execute(null);
            return true;
        }
    }
}
