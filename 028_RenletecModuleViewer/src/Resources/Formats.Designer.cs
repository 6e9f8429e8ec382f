namespace Renletec.Module.Viewer.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Formats {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Formats() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renletec.Module.Viewer.Resources.Formats", typeof(Formats).Assembly);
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
        ///   Looks up a localized string similar to Length: {0} mm.
        /// </summary>
        public static string ID_FMT_FOOT_LENGTH {
            get {
                return ResourceManager.GetString("ID_FMT_FOOT_LENGTH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EU size: {0}.
        /// </summary>
        public static string ID_FMT_FOOT_EUSIZE {
            get {
                return ResourceManager.GetString("ID_FMT_FOOT_EUSIZE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width: {0} mm.
        /// </summary>
        public static string ID_FMT_FOOT_WIDTH {
            get {
                return ResourceManager.GetString("ID_FMT_FOOT_WIDTH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toe line: {0} mm.
        /// </summary>
        public static string ID_FMT_FOOT_TOELINE_LENGTH {
            get {
                return ResourceManager.GetString("ID_FMT_FOOT_TOELINE_LENGTH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Block: {0}.
        /// </summary>
        public static string ID_FMT_MILLBLOCK {
            get {
                return ResourceManager.GetString("ID_FMT_MILLBLOCK", resourceCulture);
            }
        }
    }
}
