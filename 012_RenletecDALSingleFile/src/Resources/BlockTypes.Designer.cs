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
    internal class BlockTypes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal BlockTypes() {
        }

        /// <summary>
        ///   Vrací mezipaměti ResourceManager používanou touto třídou.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renletec.DAL.SingleFile.Resources.BlockTypes", typeof(BlockTypes).Assembly);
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
        
        internal static string BLOCK_TYPE_01 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_01", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_02 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_02", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_03 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_03", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_04 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_04", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_05 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_05", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_06 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_06", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_07 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_07", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_08 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_08", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_09 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_09", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_10 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_10", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_11 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_11", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_12 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_12", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_13 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_13", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_14 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_14", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_15 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_15", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_16 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_16", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_17 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_17", resourceCulture);
            }
        }
        
        internal static string BLOCK_TYPE_18 {
            get {
                return ResourceManager.GetString("BLOCK_TYPE_18", resourceCulture);
            }
        }
    }
}
