#pragma warning disable 1591

namespace Renletec.Module.Digitizer.Resources {
    
    
    /// <summary>
    ///   Ein stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renletec.Module.Digitizer.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ID_CAPTION_DIGI {
            get {
                return ResourceManager.GetString("ID_CAPTION_DIGI", resourceCulture);
            }
        }
        
        public static string ID_CAPTION_GEOIMPORT {
            get {
                return ResourceManager.GetString("ID_CAPTION_GEOIMPORT", resourceCulture);
            }
        }
        
        public static string ID_CAPTION_HW_CONFIG {
            get {
                return ResourceManager.GetString("ID_CAPTION_HW_CONFIG", resourceCulture);
            }
        }
        
        public static string ID_DLG_OPENIMPORT {
            get {
                return ResourceManager.GetString("ID_DLG_OPENIMPORT", resourceCulture);
            }
        }
        
        public static string ID_DLG_VIEWMODEL {
            get {
                return ResourceManager.GetString("ID_DLG_VIEWMODEL", resourceCulture);
            }
        }
        
        public static string ID_EXPANDER_DIGI {
            get {
                return ResourceManager.GetString("ID_EXPANDER_DIGI", resourceCulture);
            }
        }
        
        public static string ID_EXPORT_STL {
            get {
                return ResourceManager.GetString("ID_EXPORT_STL", resourceCulture);
            }
        }
        
        public static string ID_IMPORT {
            get {
                return ResourceManager.GetString("ID_IMPORT", resourceCulture);
            }
        }
        
        public static string ID_START_3DIMPORT {
            get {
                return ResourceManager.GetString("ID_START_3DIMPORT", resourceCulture);
            }
        }
        
        public static string ID_TEXT_APPLY {
            get {
                return ResourceManager.GetString("ID_TEXT_APPLY", resourceCulture);
            }
        }
        
        public static string ID_TEXT_CLEAR_LIST {
            get {
                return ResourceManager.GetString("ID_TEXT_CLEAR_LIST", resourceCulture);
            }
        }
        
        public static string ID_TEXT_DEVICE {
            get {
                return ResourceManager.GetString("ID_TEXT_DEVICE", resourceCulture);
            }
        }
        
        public static string ID_TEXT_IMPORT {
            get {
                return ResourceManager.GetString("ID_TEXT_IMPORT", resourceCulture);
            }
        }
        
        public static string ID_TEXT_MEASUREMENT_ORDER {
            get {
                return ResourceManager.GetString("ID_TEXT_MEASUREMENT_ORDER", resourceCulture);
            }
        }
        
        public static string ID_TEXT_ORDER_AUTO {
            get {
                return ResourceManager.GetString("ID_TEXT_ORDER_AUTO", resourceCulture);
            }
        }
        
        public static string ID_TEXT_ORDER_LR {
            get {
                return ResourceManager.GetString("ID_TEXT_ORDER_LR", resourceCulture);
            }
        }
        
        public static string ID_TEXT_ORDER_RL {
            get {
                return ResourceManager.GetString("ID_TEXT_ORDER_RL", resourceCulture);
            }
        }
        
        public static string ID_TEXT_RESOLUTION {
            get {
                return ResourceManager.GetString("ID_TEXT_RESOLUTION", resourceCulture);
            }
        }
        
        public static string ID_TIP_DELETE {
            get {
                return ResourceManager.GetString("ID_TIP_DELETE", resourceCulture);
            }
        }
        
        public static string ID_TIP_SET_LEFT {
            get {
                return ResourceManager.GetString("ID_TIP_SET_LEFT", resourceCulture);
            }
        }
        
        public static string ID_TIP_SET_RIGHT {
            get {
                return ResourceManager.GetString("ID_TIP_SET_RIGHT", resourceCulture);
            }
        }
        
        public static string ID_TIP_START_MEASUREMENT {
            get {
                return ResourceManager.GetString("ID_TIP_START_MEASUREMENT", resourceCulture);
            }
        }
        
        public static string ID_VIEW_3D {
            get {
                return ResourceManager.GetString("ID_VIEW_3D", resourceCulture);
            }
        }
        
        public static string ID_ZONE_MEASUREMENTS {
            get {
                return ResourceManager.GetString("ID_ZONE_MEASUREMENTS", resourceCulture);
            }
        }
        
        public static string ID_ZONE_NAME_SE {
            get {
                return ResourceManager.GetString("ID_ZONE_NAME_SE", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
