namespace Renletec.BA.Common.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renletec.BA.Common.Resources.Messages", typeof(Messages).Assembly);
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

        public static string ID_E_AVX2 {
            get {
                return ResourceManager.GetString("ID_E_AVX2", resourceCulture);
            }
        }

        public static string ID_E_INSTALL_FAILED {
            get {
                return ResourceManager.GetString("ID_E_INSTALL_FAILED", resourceCulture);
            }
        }

        public static string ID_E_PACKAGE_FAILED {
            get {
                return ResourceManager.GetString("ID_E_PACKAGE_FAILED", resourceCulture);
            }
        }

        public static string ID_E_REBOOT_REQUIRED {
            get {
                return ResourceManager.GetString("ID_E_REBOOT_REQUIRED", resourceCulture);
            }
        }

        public static string ID_MSG_CONFIRM_CANCEL {
            get {
                return ResourceManager.GetString("ID_MSG_CONFIRM_CANCEL", resourceCulture);
            }
        }

        public static string ID_MSG_INSTALL_FINISHED {
            get {
                return ResourceManager.GetString("ID_MSG_INSTALL_FINISHED", resourceCulture);
            }
        }

        public static string ID_MSG_INSTALL_RESTART_INITIATED {
            get {
                return ResourceManager.GetString("ID_MSG_INSTALL_RESTART_INITIATED", resourceCulture);
            }
        }

        public static string ID_MSG_INSTALL_RESTART_REQUIRED {
            get {
                return ResourceManager.GetString("ID_MSG_INSTALL_RESTART_REQUIRED", resourceCulture);
            }
        }

        public static string ID_MSG_LAYOUT_FINISHED {
            get {
                return ResourceManager.GetString("ID_MSG_LAYOUT_FINISHED", resourceCulture);
            }
        }

        public static string ID_MSG_MODIFY_FINISHED {
            get {
                return ResourceManager.GetString("ID_MSG_MODIFY_FINISHED", resourceCulture);
            }
        }

        public static string ID_MSG_MODIFY_RESTART_INITIATED {
            get {
                return ResourceManager.GetString("ID_MSG_MODIFY_RESTART_INITIATED", resourceCulture);
            }
        }

        public static string ID_MSG_MODIFY_RESTART_REQUIRED {
            get {
                return ResourceManager.GetString("ID_MSG_MODIFY_RESTART_REQUIRED", resourceCulture);
            }
        }

        public static string ID_MSG_RESTART {
            get {
                return ResourceManager.GetString("ID_MSG_RESTART", resourceCulture);
            }
        }

        public static string ID_MSG_UNINSTALL_FINISHED {
            get {
                return ResourceManager.GetString("ID_MSG_UNINSTALL_FINISHED", resourceCulture);
            }
        }

        public static string ID_MSG_UNINSTALL_RESTART_INITIATED {
            get {
                return ResourceManager.GetString("ID_MSG_UNINSTALL_RESTART_INITIATED", resourceCulture);
            }
        }

        public static string ID_MSG_UNINSTALL_RESTART_REQUIRED {
            get {
                return ResourceManager.GetString("ID_MSG_UNINSTALL_RESTART_REQUIRED", resourceCulture);
            }
        }
    }
}
