/*
 * Configures the shared data-source base to fetch the host organization from the app's API client,
 * with its own file name.
 */
using RalviRix.Mobile.Models.Categories;
using RalviRix.Mobile.Models.Organizations;

namespace ObreRo.DataSources
{
    public class HostOrganizationDataSource : DataSourceBase<OrganizationDTO>
    {
        /// <summary>
        /// Shared instance created when the type is first used.
        /// </summary>
        public static HostOrganizationDataSource Instance { get; private set; } = new HostOrganizationDataSource();

        public HostOrganizationDataSource()
        {
            // The client is resolved when the fetch runs, so it can be set after construction.
            fetchFunction = async () => await App.Instance.Client.GetHostOrganizationAsync();
            fileName = "host_organization.json";
        }
    }
}
