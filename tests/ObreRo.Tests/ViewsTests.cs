using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace ObreRo.Tests
{
    [Collection(PhoneCollection.Name)]
    public class ViewsTests
    {
        /// <summary>
        /// Every page and view of the app is built on the running app (under the Android stand-in's
        /// Forms.Init): its InitializeComponent runs and every StaticResource it names resolves.
        /// </summary>
        [Fact]
        public async Task EveryPageAndViewBuilds()
        {
            await using var session = await AppSession.StartAsync();
            var types = typeof(App).Assembly.GetTypes()
                .Where(t => typeof(VisualElement).IsAssignableFrom(t) && !t.IsAbstract && !t.IsNested && t.GetConstructor(Type.EmptyTypes) != null)
                .ToList();
            var failures = session.OnMain(() => types.Select(t =>
            {
                try { Activator.CreateInstance(t); return null; }
                catch (Exception ex) { return t.Name + ": " + (ex.InnerException ?? ex).Message; }
            }).Where(f => f != null).ToList());
            Assert.True(types.Count > 100);
            Assert.Empty(failures);
        }
    }
}
