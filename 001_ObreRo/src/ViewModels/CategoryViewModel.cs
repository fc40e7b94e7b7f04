/*
 * Wraps one category for display. It copies the name and photo URL from the model and builds a tag
 * view model for each tag, with each tag pointing back to this category. ShowCommand calls
 * ShowAction, and back dismisses through the categories view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RedCorners.Forms;
using RalviRix.Mobile.Models.Categories;
using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class CategoryViewModel : BindableModel
    {
        private CategoryDTO _model;
        public CategoryDTO Model
        {
            get => _model;
            // The setter calls UpdateProperties. The constructor path loads without raising
            // notifications.
            set { LoadModel(value); UpdateProperties(); }
        }

        public string Title { get; set; }
        public string ImageUrl { get; set; }

        public Action<CategoryViewModel> ShowAction { get; set; }
        public Action<CategoryTagViewModel> ShowTagAction { get; set; }

        public Command ShowCommand => new Command(()=> ShowAction(this));

        public List<CategoryTagViewModel> Tags { get; set; } = new();

        public CategoryViewModel() { }

        public CategoryViewModel(CategoryDTO model)
        {
            LoadModel(model);
        }

        private void LoadModel(CategoryDTO model)
        {
            _model = model;
            Title = model.Name;
            ImageUrl = model.PhotoUrl;
            // Tags are rebuilt on every load, so the tag view models and their searches are
            // recreated whenever Model changes.
            Tags = model.Tags.Select(x => new CategoryTagViewModel(this, x)).ToList();
        }

        public override void Refresh()
        {
            UpdateProperties();
        }

        public override bool OnBack()
        {
            CategoriesViewModel.Instance.Dismiss(this);
            return true;
        }
    }
}
