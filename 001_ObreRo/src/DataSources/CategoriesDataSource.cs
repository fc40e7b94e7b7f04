/*
 * Configures the shared data-source base to fetch the category list from the app's API client and
 * gives it the file name categories.json to work with.
 */
using System.Collections.Generic;
using RalviRix.Mobile.Models.Categories;
using RalviRix.Mobile.Models.Opportunities;
using RalviRix.Mobile.Models.Organizations;

namespace ObreRo.DataSources
{
    public class CategoriesDataSource : DataSourceBase<List<CategoryDTO>>
    {
        /// <summary>
        /// Shared instance created when the type is first used.
        /// </summary>
        public static CategoriesDataSource Instance { get; private set; } = new CategoriesDataSource();

        public CategoriesDataSource()
        {
            // App.Instance.Client is read each time the fetch runs, not at construction.
            fetchFunction = async () => await App.Instance.Client.GetCategoriesAsync();
            fileName = "categories.json";
        }
    }
}
