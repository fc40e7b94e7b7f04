/*
 * Provides the shared cached user profile, fetched through the app's client and saved as
 * profile.json.
 */
using ObreRo;
using RalviRix.Mobile.Models.Account;

namespace ObreRo.DataSources
{
    public class ProfileDataSource : DataSourceBase<UserProfileDTO>
    {
        public static ProfileDataSource Instance { get; private set; } = new ProfileDataSource();

        public ProfileDataSource()
        {
            fetchFunction = async () =>
            {
                return await App.Instance.Client.GetProfileAsync();
            };

            fileName = "profile.json";
        }
    }
}
