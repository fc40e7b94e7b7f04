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

		public partial class Layout {
			public const int tabs=2131492864;
			public const int toolbar=2131492865;
			
			private Layout() {
			}
		}

		public partial class String {
			public const int default_notification_channel_id=2131689472;
			public const int fb_login_protocol_scheme=2131689473;
			public const int fb_login_protocol_scheme_old=2131689474;
			
			private String() {
			}
		}

		public partial class Style
		{
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}

		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public partial class Xml {
			public const int file_paths=2131820544;
			public const int file_provider_paths=2131820545;
			public const int image_share_filepaths=2131820546;
			public const int standalone_badge=2131820547;
			public const int standalone_badge_gravity_bottom_end=2131820548;
			public const int standalone_badge_gravity_bottom_start=2131820549;
			public const int standalone_badge_gravity_top_start=2131820550;
			public const int standalone_badge_offset=2131820551;
			public const int xamarin_essentials_fileprovider_file_paths=2131820552;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
    }
}
#pragma warning restore 1591
