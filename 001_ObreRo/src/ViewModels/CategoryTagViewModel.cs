/*
 * Wraps one tag of a category for display. Loading a model copies its name and photo URL and
 * builds an opportunity search scoped to the parent category and this tag. Refresh reloads those
 * results. Tap and back route through the parent's ShowTagAction and the categories view model's
 * Dismiss.
 */
using RedCorners.Forms;
using RalviRix.Mobile.Models.Categories;
using RalviRix.Mobile.Models.Opportunities;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
   public class CategoryTagViewModel : BindableModel
    {
        private CategoryTagDTO _model;
        public CategoryTagDTO Model
        {
            get => _model;
            // Setting Model rebuilds Opportunities, so any results already loaded are replaced.
            set => LoadModel(value);
        }

        public string Title { get; set; }
        public string ImageUrl { get; set; }

        public CategoryViewModel Parent { get; set; }

        public OpportunitySearchResultsViewModel Opportunities { get; set; } = new();

        public Command ShowCommand => new Command(() =>
        {
            Parent.ShowTagAction(this);
        });

        public CategoryTagViewModel() { }

        public string ParentTitle => Parent?.Title;

        public CategoryTagViewModel(CategoryViewModel parent, CategoryTagDTO model)
        {
            Parent = parent;
            LoadModel(model);
        }

        private void LoadModel(CategoryTagDTO model)
        {
            _model = model;
            Title = model.Name;
            ImageUrl = model.PhotoUrl;
            // Reads Parent.Model, so Parent must be set before any model loads. The constructor
            // does this. Setting Model through the property needs Parent assigned first.
            Opportunities = OpportunitySearchResultsViewModel.FromCategoryAndTagIds(Parent.Model.CategoryId, model.TagId);
            Opportunities.Filters = new OpportunitiesSearchFilters
            {
                CustomCategoryIds = new[] { model.TagId }
            };
            UpdateProperties();
        }

        public override void Refresh()
        {
            Opportunities.Refresh();
            UpdateProperties();
        }

        public override bool OnBack()
        {
            CategoriesViewModel.Instance.Dismiss(this);
            return true;
        }
    }
}
