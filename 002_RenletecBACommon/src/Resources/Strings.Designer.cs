namespace Renletec.BA.Common.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renletec.BA.Common.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ID_ACTION_ACQUIRE {
            get {
                return ResourceManager.GetString("ID_ACTION_ACQUIRE", resourceCulture);
            }
        }

        public static string ID_ACTION_CACHE {
            get {
                return ResourceManager.GetString("ID_ACTION_CACHE", resourceCulture);
            }
        }

        public static string ID_ACTION_INSTALL {
            get {
                return ResourceManager.GetString("ID_ACTION_INSTALL", resourceCulture);
            }
        }

        public static string ID_ACTION_MODIFY {
            get {
                return ResourceManager.GetString("ID_ACTION_MODIFY", resourceCulture);
            }
        }

        public static string ID_ACTION_PATCH {
            get {
                return ResourceManager.GetString("ID_ACTION_PATCH", resourceCulture);
            }
        }

        public static string ID_ACTION_REPAIR {
            get {
                return ResourceManager.GetString("ID_ACTION_REPAIR", resourceCulture);
            }
        }

        public static string ID_ACTION_UNINSTALL {
            get {
                return ResourceManager.GetString("ID_ACTION_UNINSTALL", resourceCulture);
            }
        }

        public static string ID_ACTION_UPGRADE {
            get {
                return ResourceManager.GetString("ID_ACTION_UPGRADE", resourceCulture);
            }
        }

        public static string ID_ACTION_VERIFY {
            get {
                return ResourceManager.GetString("ID_ACTION_VERIFY", resourceCulture);
            }
        }

        public static string ID_ACTIONSTATE_INSTALL {
            get {
                return ResourceManager.GetString("ID_ACTIONSTATE_INSTALL", resourceCulture);
            }
        }

        public static string ID_ACTIONSTATE_UININSTALL {
            get {
                return ResourceManager.GetString("ID_ACTIONSTATE_UININSTALL", resourceCulture);
            }
        }

        public static string ID_ACTIONSTATE_UPDATE {
            get {
                return ResourceManager.GetString("ID_ACTIONSTATE_UPDATE", resourceCulture);
            }
        }

        public static string ID_BACK {
            get {
                return ResourceManager.GetString("ID_BACK", resourceCulture);
            }
        }

        public static string ID_CANCEL {
            get {
                return ResourceManager.GetString("ID_CANCEL", resourceCulture);
            }
        }

        public static string ID_CAPTION_DOWNGRADE {
            get {
                return ResourceManager.GetString("ID_CAPTION_DOWNGRADE", resourceCulture);
            }
        }

        public static string ID_CAPTION_FAILED {
            get {
                return ResourceManager.GetString("ID_CAPTION_FAILED", resourceCulture);
            }
        }

        public static string ID_CAPTION_INITIALIZING {
            get {
                return ResourceManager.GetString("ID_CAPTION_INITIALIZING", resourceCulture);
            }
        }

        public static string ID_CAPTION_INSTALL_COMPONENTS {
            get {
                return ResourceManager.GetString("ID_CAPTION_INSTALL_COMPONENTS", resourceCulture);
            }
        }

        public static string ID_CAPTION_INSTALL_SELECTCOMPONENTS {
            get {
                return ResourceManager.GetString("ID_CAPTION_INSTALL_SELECTCOMPONENTS", resourceCulture);
            }
        }

        public static string ID_CAPTION_MAIN_COMPONENTS {
            get {
                return ResourceManager.GetString("ID_CAPTION_MAIN_COMPONENTS", resourceCulture);
            }
        }

        public static string ID_CAPTION_MODIFY_COMPONENTS {
            get {
                return ResourceManager.GetString("ID_CAPTION_MODIFY_COMPONENTS", resourceCulture);
            }
        }

        public static string ID_CAPTION_OPTIONAL_COMPONENTS {
            get {
                return ResourceManager.GetString("ID_CAPTION_OPTIONAL_COMPONENTS", resourceCulture);
            }
        }

        public static string ID_CAPTION_PROGRESS {
            get {
                return ResourceManager.GetString("ID_CAPTION_PROGRESS", resourceCulture);
            }
        }

        public static string ID_CAPTION_READY_TO_INSTALL {
            get {
                return ResourceManager.GetString("ID_CAPTION_READY_TO_INSTALL", resourceCulture);
            }
        }

        public static string ID_CAPTION_READY_TO_MODIFY {
            get {
                return ResourceManager.GetString("ID_CAPTION_READY_TO_MODIFY", resourceCulture);
            }
        }

        public static string ID_CAPTION_READY_TO_UNINSTALL {
            get {
                return ResourceManager.GetString("ID_CAPTION_READY_TO_UNINSTALL", resourceCulture);
            }
        }

        public static string ID_CAPTION_UNINSTALL_COMPONENTS {
            get {
                return ResourceManager.GetString("ID_CAPTION_UNINSTALL_COMPONENTS", resourceCulture);
            }
        }

        public static string ID_CLOSE {
            get {
                return ResourceManager.GetString("ID_CLOSE", resourceCulture);
            }
        }

        public static string ID_DOWNLOAD {
            get {
                return ResourceManager.GetString("ID_DOWNLOAD", resourceCulture);
            }
        }

        public static string ID_FINISH {
            get {
                return ResourceManager.GetString("ID_FINISH", resourceCulture);
            }
        }

        public static string ID_INSTALL {
            get {
                return ResourceManager.GetString("ID_INSTALL", resourceCulture);
            }
        }

        public static string ID_MODIFY {
            get {
                return ResourceManager.GetString("ID_MODIFY", resourceCulture);
            }
        }

        public static string ID_NEXT {
            get {
                return ResourceManager.GetString("ID_NEXT", resourceCulture);
            }
        }

        public static string ID_NO {
            get {
                return ResourceManager.GetString("ID_NO", resourceCulture);
            }
        }

        public static string ID_OK {
            get {
                return ResourceManager.GetString("ID_OK", resourceCulture);
            }
        }

        public static string ID_RESTART {
            get {
                return ResourceManager.GetString("ID_RESTART", resourceCulture);
            }
        }

        public static string ID_SPAN_EULA_1 {
            get {
                return ResourceManager.GetString("ID_SPAN_EULA_1", resourceCulture);
            }
        }

        public static string ID_SPAN_EULA_2 {
            get {
                return ResourceManager.GetString("ID_SPAN_EULA_2", resourceCulture);
            }
        }

        public static string ID_SPAN_EULA_3 {
            get {
                return ResourceManager.GetString("ID_SPAN_EULA_3", resourceCulture);
            }
        }

        public static string ID_SPAN_EULA_4 {
            get {
                return ResourceManager.GetString("ID_SPAN_EULA_4", resourceCulture);
            }
        }

        public static string ID_SPAN_EULA_5 {
            get {
                return ResourceManager.GetString("ID_SPAN_EULA_5", resourceCulture);
            }
        }

        public static string ID_TEXT_DOWNLOAD_DIR {
            get {
                return ResourceManager.GetString("ID_TEXT_DOWNLOAD_DIR", resourceCulture);
            }
        }

        public static string ID_TEXT_EULA {
            get {
                return ResourceManager.GetString("ID_TEXT_EULA", resourceCulture);
            }
        }

        public static string ID_TEXT_LANGUAGE {
            get {
                return ResourceManager.GetString("ID_TEXT_LANGUAGE", resourceCulture);
            }
        }

        public static string ID_TEXT_REQUIRED_FIELD {
            get {
                return ResourceManager.GetString("ID_TEXT_REQUIRED_FIELD", resourceCulture);
            }
        }

        public static string ID_TIP_BROWSE_FOLDER {
            get {
                return ResourceManager.GetString("ID_TIP_BROWSE_FOLDER", resourceCulture);
            }
        }

        public static string ID_TIP_DEFAULT {
            get {
                return ResourceManager.GetString("ID_TIP_DEFAULT", resourceCulture);
            }
        }

        public static string ID_TIP_INSTALLED_NEWER {
            get {
                return ResourceManager.GetString("ID_TIP_INSTALLED_NEWER", resourceCulture);
            }
        }

        public static string ID_TIP_OPEN_EULA {
            get {
                return ResourceManager.GetString("ID_TIP_OPEN_EULA", resourceCulture);
            }
        }

        public static string ID_TIP_OPEN_HELP {
            get {
                return ResourceManager.GetString("ID_TIP_OPEN_HELP", resourceCulture);
            }
        }

        public static string ID_TIP_REFRESH {
            get {
                return ResourceManager.GetString("ID_TIP_REFRESH", resourceCulture);
            }
        }

        public static string ID_WMARK_UPTODATE {
            get {
                return ResourceManager.GetString("ID_WMARK_UPTODATE", resourceCulture);
            }
        }

        public static string ID_YES {
            get {
                return ResourceManager.GetString("ID_YES", resourceCulture);
            }
        }
    }
}
