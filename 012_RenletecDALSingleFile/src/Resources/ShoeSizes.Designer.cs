namespace Renletec.DAL.SingleFile.Resources {
    /// <summary>
    ///   Třída prostředku se silným typem pro hledání lokalizovaných řetězců atd.
    /// </summary>
    // Tato třída byla automaticky generována pomocí aplikace StronglyTypedResourceBuilder
    // pomocí nástroje jako ResGen nebo Visual Studio.
    // Chcete-li přidat nebo odebrat člena, upravte soubor .ResX a spusťte znovu ResGen
    // s volbou /str nebo znovu sestavte projekt VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ShoeSizes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ShoeSizes() {
        }

        /// <summary>
        ///   Vrací mezipaměti ResourceManager používanou touto třídou.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renletec.DAL.SingleFile.Resources.ShoeSizes", typeof(ShoeSizes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Přepíše vlastnost CurrentUICulture aktuálního vlákna pro všechna
        ///   vyhledání prostředků pomocí této třídy se silným typem.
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
        
        internal static string SIZE_21 {
            get {
                return ResourceManager.GetString("SIZE_21", resourceCulture);
            }
        }
        
        internal static string SIZE_22 {
            get {
                return ResourceManager.GetString("SIZE_22", resourceCulture);
            }
        }
        
        internal static string SIZE_23 {
            get {
                return ResourceManager.GetString("SIZE_23", resourceCulture);
            }
        }
        
        internal static string SIZE_24 {
            get {
                return ResourceManager.GetString("SIZE_24", resourceCulture);
            }
        }
        
        internal static string SIZE_25 {
            get {
                return ResourceManager.GetString("SIZE_25", resourceCulture);
            }
        }
        
        internal static string SIZE_26 {
            get {
                return ResourceManager.GetString("SIZE_26", resourceCulture);
            }
        }
        
        internal static string SIZE_27 {
            get {
                return ResourceManager.GetString("SIZE_27", resourceCulture);
            }
        }
        
        internal static string SIZE_28 {
            get {
                return ResourceManager.GetString("SIZE_28", resourceCulture);
            }
        }
        
        internal static string SIZE_29 {
            get {
                return ResourceManager.GetString("SIZE_29", resourceCulture);
            }
        }
        
        internal static string SIZE_30 {
            get {
                return ResourceManager.GetString("SIZE_30", resourceCulture);
            }
        }
        
        internal static string SIZE_31 {
            get {
                return ResourceManager.GetString("SIZE_31", resourceCulture);
            }
        }
        
        internal static string SIZE_32 {
            get {
                return ResourceManager.GetString("SIZE_32", resourceCulture);
            }
        }
        
        internal static string SIZE_33 {
            get {
                return ResourceManager.GetString("SIZE_33", resourceCulture);
            }
        }
        
        internal static string SIZE_34 {
            get {
                return ResourceManager.GetString("SIZE_34", resourceCulture);
            }
        }
        
        internal static string SIZE_35 {
            get {
                return ResourceManager.GetString("SIZE_35", resourceCulture);
            }
        }

        internal static string SIZE_36 {
            get {
                return ResourceManager.GetString("SIZE_36", resourceCulture);
            }
        }
        
        internal static string SIZE_37 {
            get {
                return ResourceManager.GetString("SIZE_37", resourceCulture);
            }
        }
        
        internal static string SIZE_38 {
            get {
                return ResourceManager.GetString("SIZE_38", resourceCulture);
            }
        }
        
        internal static string SIZE_39 {
            get {
                return ResourceManager.GetString("SIZE_39", resourceCulture);
            }
        }
        
        internal static string SIZE_40 {
            get {
                return ResourceManager.GetString("SIZE_40", resourceCulture);
            }
        }
        
        internal static string SIZE_41 {
            get {
                return ResourceManager.GetString("SIZE_41", resourceCulture);
            }
        }
        
        internal static string SIZE_42 {
            get {
                return ResourceManager.GetString("SIZE_42", resourceCulture);
            }
        }
        
        internal static string SIZE_43 {
            get {
                return ResourceManager.GetString("SIZE_43", resourceCulture);
            }
        }
        
        internal static string SIZE_44 {
            get {
                return ResourceManager.GetString("SIZE_44", resourceCulture);
            }
        }
        
        internal static string SIZE_45 {
            get {
                return ResourceManager.GetString("SIZE_45", resourceCulture);
            }
        }
        
        internal static string SIZE_46 {
            get {
                return ResourceManager.GetString("SIZE_46", resourceCulture);
            }
        }
        
        internal static string SIZE_47 {
            get {
                return ResourceManager.GetString("SIZE_47", resourceCulture);
            }
        }
        
        internal static string SIZE_48 {
            get {
                return ResourceManager.GetString("SIZE_48", resourceCulture);
            }
        }
        
        internal static string SIZE_49 {
            get {
                return ResourceManager.GetString("SIZE_49", resourceCulture);
            }
        }
        
        internal static string SIZE_50 {
            get {
                return ResourceManager.GetString("SIZE_50", resourceCulture);
            }
        }
    }
}
