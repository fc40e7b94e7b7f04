// Stands in for Android.Content (Context, Intent), Android.Content.PM and Android.Content.Res:
// the app's Android resources come from its Resource class (ids) and the files copied beside its
// assembly (Resources/values/strings.xml, Resources/drawable*/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        /// <summary>Granted permissions are the phone's: kept in its data folder across starts of the app.</summary>
        static string GrantedFile => System.IO.Path.Combine(Xamarin.Forms.Platform.Android.PhoneStorage.Root, "permissions");
        static Resources resources;
        internal static Assembly AppAssembly;

        public Context()
        {
            // The first Context of the app's own type (its Application or Activity) names the app.
            if (AppAssembly == null && GetType().Assembly != typeof(Context).Assembly)
                AppAssembly = GetType().Assembly;
        }

        public Context(IntPtr handle, Runtime.JniHandleOwnership transfer) : this() { }

        public Resources Resources => resources != null && resources.App == AppAssembly ? resources : resources = new Resources(AppAssembly);
        public string PackageName => Resources.PackageName;
        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>
        /// Only the notification service is answered in this stub, and any other name gives null,
        /// whereas Android returns the named system service for names such as layout_inflater.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == NotificationService ? NotificationManager.Instance : null;

        public Permission CheckSelfPermission(string permission)
        {
            // A permission counts as granted only after Grant has written it to the file, so one
            // never asked for reads Denied, unlike Android, which grants normal permissions
            // declared in the manifest at install.
            return System.IO.File.Exists(GrantedFile) && System.IO.File.ReadAllLines(GrantedFile).Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        /// <summary>The phone's user grants every permission asked for.</summary>
        internal static Permission[] Grant(string[] permissions)
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(GrantedFile));
            System.IO.File.AppendAllLines(GrantedFile, permissions);
            return permissions.Select(p => Permission.Granted).ToArray();
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public string Action { get; set; }
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v : null;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Keyboard = 16, KeyboardHidden = 32, Orientation = 128, ScreenLayout = 256, ScreenSize = 1024 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal readonly Assembly App;
        Dictionary<string, string> strings;
        List<string> drawables;

        internal Resources(Assembly app) { App = app; }

        internal string PackageName => App?.GetName().Name.ToLowerInvariant();
        string Folder => Path.Combine(Path.GetDirectoryName(App.Location), "Resources");

        /// <summary>The id of a resource by name: the app's Resource.&lt;Type&gt; constant, or for a drawable
        /// shipped as a file in Resources/drawable*/, its place among them; 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (App == null || (defPackage != null && defPackage != PackageName)) return 0;
            // defType is required in this stub and a null one throws, while Android also takes a
            // fully qualified package:type/entry name with null defType and defPackage.
            var kind = char.ToUpperInvariant(defType[0]) + defType.Substring(1);
            var field = ResourceClass(kind)?.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field != null) return (int)field.GetRawConstantValue();
            if (defType != "drawable") return 0;
            var i = Drawables().IndexOf(name);
            return i < 0 ? 0 : 0x7F080000 + i;
        }

        /// <summary>The text of Resource.String.&lt;name&gt; from Resources/values/strings.xml.</summary>
        public string GetString(int id)
        {
            var name = ResourceClass("String")?.GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name;
            if (strings == null)
            {
                var file = Path.Combine(Folder, "values", "strings.xml");
                strings = File.Exists(file)
                    ? XDocument.Load(file).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                    : new Dictionary<string, string>();
            }
            if (name == null || !strings.TryGetValue(name, out var value))
                throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            return value;
        }

        internal Graphics.Drawables.Drawable GetDrawable(string name) =>
            GetIdentifier(name, "drawable", PackageName) == 0 ? null : new Graphics.Drawables.Drawable(name);

        Type ResourceClass(string kind) => App?.GetTypes()
            .FirstOrDefault(t => t.Name == "Resource" && !t.IsNested && t.GetNestedType(kind) != null)?.GetNestedType(kind);

        List<string> Drawables() => drawables ??= Directory.Exists(Folder)
            ? Directory.GetDirectories(Folder, "drawable*").SelectMany(Directory.GetFiles)
                .Select(f => Path.GetFileNameWithoutExtension(f).ToLowerInvariant()).Distinct().OrderBy(n => n).ToList()
            : new List<string>();

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}
