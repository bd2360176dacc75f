#pragma warning disable 1591

namespace TelnoZa.Droid {
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
        
        public partial class Drawable {
            
            // aapt resource value: 0x7F020000
            public const int edit_text_normal = 2130837504;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7F030000
            public const int TabbedPageDefaultShadow = 2130903040;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
	}
}
#pragma warning restore 1591
