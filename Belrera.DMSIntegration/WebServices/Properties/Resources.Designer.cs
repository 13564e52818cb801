//------------------------------------------------------------------------------
// Strongly-typed accessor for Properties/Resources.resx (written in the form the resx designer generates).
// The strings live in ../Resources/*.xml, linked from the resx as file references.
//------------------------------------------------------------------------------

namespace Belrera.DMSIntegration.WebServices.Properties {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Belrera.DMSIntegration.WebServices.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string defaultArkonaSettings {
            get {
                return ResourceManager.GetString("defaultArkonaSettings", resourceCulture);
            }
        }
        
        internal static string defaultLanromexEuropeSettings {
            get {
                return ResourceManager.GetString("defaultLanromexEuropeSettings", resourceCulture);
            }
        }
        
        internal static string Lanromex_Connect {
            get {
                return ResourceManager.GetString("Lanromex_Connect", resourceCulture);
            }
        }
        
        internal static string Lanromex_Disconnect {
            get {
                return ResourceManager.GetString("Lanromex_Disconnect", resourceCulture);
            }
        }
        
        internal static string Lanromex_Get_Current_DMSSession_Data {
            get {
                return ResourceManager.GetString("Lanromex_Get_Current_DMSSession_Data", resourceCulture);
            }
        }
        
        internal static string Lanromex_Get_Customer_Data {
            get {
                return ResourceManager.GetString("Lanromex_Get_Customer_Data", resourceCulture);
            }
        }
        
        internal static string Lanromex_Get_Items_Data {
            get {
                return ResourceManager.GetString("Lanromex_Get_Items_Data", resourceCulture);
            }
        }
        
        internal static string Lanromex_Get_Order_Transfer_Data {
            get {
                return ResourceManager.GetString("Lanromex_Get_Order_Transfer_Data", resourceCulture);
            }
        }
        
        internal static string Lanromex_Login {
            get {
                return ResourceManager.GetString("Lanromex_Login", resourceCulture);
            }
        }
        
        internal static string Lanromex_LogOut {
            get {
                return ResourceManager.GetString("Lanromex_LogOut", resourceCulture);
            }
        }
        
        internal static string ManufacturerCodes {
            get {
                return ResourceManager.GetString("ManufacturerCodes", resourceCulture);
            }
        }
    }
}
