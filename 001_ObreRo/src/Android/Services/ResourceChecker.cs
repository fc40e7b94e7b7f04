/*
 * Reports whether a bundled drawable exists by stripping folder and extension, lowercasing the
 * name and looking up its resource id, where 0 means absent. Example: "Icons/Check.png" looks up
 * "check".
 */
using System;
using System.IO;
using Android.App;
using OneAtATime.Common;

[assembly: Xamarin.Forms.Dependency(typeof(ObreRo.Android.Services.ResourceChecker))]

namespace ObreRo.Android.Services
{
    public class ResourceChecker : IResourceChecker
    {
        public bool DoesResourceExist(string resourceName)
        {
            var context = Application.Context;
            var resources = context.Resources;

            var resourceFilename = Path.GetFileNameWithoutExtension(resourceName);
            var drawableId = resources.GetIdentifier(resourceFilename.ToLower(), "drawable", context.PackageName);

            return drawableId != 0;
        }
    }
}
