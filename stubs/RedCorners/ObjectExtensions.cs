// Stand-in for the RedCorners library: copying an object's values into another object.
using System.Linq;
using System.Reflection;

namespace RedCorners
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Copies every public readable property of <paramref name="source"/> into the public writable
        /// property of the same name on <paramref name="target"/> whose type accepts the value.
        /// </summary>
        public static void Inject(this object source, object target)
        {
            if (source == null || target == null)
                return;
            var targetProps = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0 && p.SetMethod.IsPublic)
                .GroupBy(p => p.Name).ToDictionary(g => g.Key, g => g.First());
            foreach (var p in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || p.GetIndexParameters().Length > 0 || !targetProps.TryGetValue(p.Name, out var t))
                    continue;
                if (t.PropertyType.IsAssignableFrom(p.PropertyType))
                    t.SetValue(target, p.GetValue(source));
            }
        }
    }
}
