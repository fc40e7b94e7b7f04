// Stands in for the Java interop base types of Xamarin.Android (Java.Lang, Android.Runtime) and
// for Org.Json.JSONObject: plain .NET objects, no JVM behind them.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>A Java string: ToString() gives its text (a token handed to a listener).</summary>
    public sealed class String : Object
    {
        readonly string value;
        public String(string value) { this.value = value; }
        public override string ToString() => value;
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        /// <summary>Resource ids are the Resource class constants as compiled; nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        readonly string json;
        public JSONObject(string json) { System.Text.Json.JsonDocument.Parse(json).Dispose(); this.json = json; }
        public override string ToString() => json;
    }
}
