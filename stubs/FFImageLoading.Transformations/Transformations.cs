// Stand-in for FFImageLoading.Transformations: the picture transformations the app puts on its
// CachedImages (circle crop for avatars, rounded corners).
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }

    public class RoundedTransformation : ITransformation
    {
        /// <summary>Corner radius in picture pixels.</summary>
        public double Radius { get; set; }
    }
}
