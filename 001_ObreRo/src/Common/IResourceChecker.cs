/*
 * Abstracts a platform check for whether a named resource exists.
 */
namespace OneAtATime.Common
{
    public interface IResourceChecker
    {
        bool DoesResourceExist(string resourceName);
    }
}
