namespace Renletec.Module.Viewer.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Strings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renletec.Module.Viewer.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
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
        
        /// <summary>
        ///   Looks up a localized string similar to Left foot.
        /// </summary>
        public static string ID_TEXT_LEFT_FOOT {
            get {
                return ResourceManager.GetString("ID_TEXT_LEFT_FOOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Right foot.
        /// </summary>
        public static string ID_TEXT_RIGHT_FOOT {
            get {
                return ResourceManager.GetString("ID_TEXT_RIGHT_FOOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3D.
        /// </summary>
        public static string ID_TEXT_3D_VIEW {
            get {
                return ResourceManager.GetString("ID_TEXT_3D_VIEW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The model is not compatible..
        /// </summary>
        public static string ID_TEXT_COMPAT_WARNING {
            get {
                return ResourceManager.GetString("ID_TEXT_COMPAT_WARNING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application blocks.
        /// </summary>
        public static string ID_LIBRARY_APPLICATION {
            get {
                return ResourceManager.GetString("ID_LIBRARY_APPLICATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Workgroup blocks.
        /// </summary>
        public static string ID_LIBRARY_WORKGROUP {
            get {
                return ResourceManager.GetString("ID_LIBRARY_WORKGROUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Personal blocks.
        /// </summary>
        public static string ID_LIBRARY_PERSONAL {
            get {
                return ResourceManager.GetString("ID_LIBRARY_PERSONAL", resourceCulture);
            }
        }
    }
}
