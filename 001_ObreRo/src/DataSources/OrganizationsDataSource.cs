/*
 * Provides the shared cached list of organizations, fetched through the app's client and saved on
 * disk as organizations.json between runs.
 */
using RalviRix.Mobile.Models.Organizations;
using System.Collections.Generic;

namespace ObreRo.DataSources
{
    public class OrganizationsDataSource : DataSourceBase<List<OrganizationDTO>>
    {
        public static OrganizationsDataSource Instance { get; private set; } = new OrganizationsDataSource();

        public OrganizationsDataSource()
        {
            fetchFunction = async () =>
            {
                return await App.Instance.Client.GetOrganizationsAsync();
            };

            fileName = "organizations.json";
        }
    }
}
