#pragma warning disable 1591

namespace ObreRo.Android {
    
    
    /// <summary>
    ///  Helper services for getting references to resources.
    ///  This resource file contains references to application resources.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
    }
}
#pragma warning restore 1591
