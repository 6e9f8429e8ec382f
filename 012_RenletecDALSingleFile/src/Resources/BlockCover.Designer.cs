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
    internal class BlockCover {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal BlockCover() {
        }

        /// <summary>
        ///   Vrací mezipaměti ResourceManager používanou touto třídou.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renletec.DAL.SingleFile.Resources.BlockCover", typeof(BlockCover).Assembly);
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
        
        internal static string BLOCK_COVER_1 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_1", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_10 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_10", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_11 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_11", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_12 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_12", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_13 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_13", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_14 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_14", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_15 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_15", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_16 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_16", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_17 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_17", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_18 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_18", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_19 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_19", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_2 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_2", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_20 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_20", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_21 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_21", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_22 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_22", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_23 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_23", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_24 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_24", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_25 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_25", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_26 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_26", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_27 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_27", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_28 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_28", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_29 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_29", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_3 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_3", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_30 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_30", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_31 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_31", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_32 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_32", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_33 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_33", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_34 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_34", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_4 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_4", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_5 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_5", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_6 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_6", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_7 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_7", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_8 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_8", resourceCulture);
            }
        }
        
        internal static string BLOCK_COVER_9 {
            get {
                return ResourceManager.GetString("BLOCK_COVER_9", resourceCulture);
            }
        }
    }
}
