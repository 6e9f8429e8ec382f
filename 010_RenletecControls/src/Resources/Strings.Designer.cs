namespace Renletec.Controls.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Strings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Renletec.Controls.Resources.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to AC.
        /// </summary>
        internal static string ID_MARKUP_AC {
            get {
                return ResourceManager.GetString("ID_MARKUP_AC", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to F1.
        /// </summary>
        internal static string ID_MARKUP_F1 {
            get {
                return ResourceManager.GetString("ID_MARKUP_F1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to F2.
        /// </summary>
        internal static string ID_MARKUP_F2 {
            get {
                return ResourceManager.GetString("ID_MARKUP_F2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to H1.
        /// </summary>
        internal static string ID_MARKUP_H1 {
            get {
                return ResourceManager.GetString("ID_MARKUP_H1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to H2.
        /// </summary>
        internal static string ID_MARKUP_H2 {
            get {
                return ResourceManager.GetString("ID_MARKUP_H2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to LC.
        /// </summary>
        internal static string ID_MARKUP_LC {
            get {
                return ResourceManager.GetString("ID_MARKUP_LC", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to T1.
        /// </summary>
        internal static string ID_MARKUP_T1 {
            get {
                return ResourceManager.GetString("ID_MARKUP_T1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to T2.
        /// </summary>
        internal static string ID_MARKUP_T2 {
            get {
                return ResourceManager.GetString("ID_MARKUP_T2", resourceCulture);
            }
        }
    }
}
