namespace Renletec.Infrastructure.Interactivity.Resources {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres choses, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   Retourne l'instance de ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renletec.Infrastructure.Interactivity.Resources.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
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
        ///   Recherche une chaîne localisée semblable à Échec de l&apos;exportation de la configuration de démarrage.
        /// </summary>
        public static string ID_E_CONFIG_EXPORT {
            get {
                return ResourceManager.GetString("ID_E_CONFIG_EXPORT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Échec de l&apos;importation de la configuration de démarrage.
        /// </summary>
        public static string ID_E_CONFIG_IMPORT {
            get {
                return ResourceManager.GetString("ID_E_CONFIG_IMPORT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur : le nom de fichier ne peut pas être vide.
        /// </summary>
        public static string ID_E_FILENAME_EMPTY {
            get {
                return ResourceManager.GetString("ID_E_FILENAME_EMPTY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nombre de caractères oversizé (Max 128 caractères).
        /// </summary>
        public static string ID_E_FILENAME_LENGTH {
            get {
                return ResourceManager.GetString("ID_E_FILENAME_LENGTH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez essayer depuis l&apos;autre côté afin de pouvoir récupérer les données du modèle..
        /// </summary>
        public static string ID_E_NO_FLIPSIDE {
            get {
                return ResourceManager.GetString("ID_E_NO_FLIPSIDE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modèle sélectionné est inexistant dans le module. Échec du lancement de production en mode semi-autonome.
        /// </summary>
        public static string ID_E_NO_ORDER {
            get {
                return ResourceManager.GetString("ID_E_NO_ORDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Échec de l&apos;enregistrement des paramètres.
        /// </summary>
        public static string ID_E_SAVE_SETTINGS {
            get {
                return ResourceManager.GetString("ID_E_SAVE_SETTINGS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Impossible de démarrer la production en mode automatique..
        /// </summary>
        public static string ID_E_START_GENERIC {
            get {
                return ResourceManager.GetString("ID_E_START_GENERIC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choisissez le modèle qui correspond à votre convenance..
        /// </summary>
        public static string ID_MSG_CHOOSE_SHOE_SIZE {
            get {
                return ResourceManager.GetString("ID_MSG_CHOOSE_SHOE_SIZE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Importer une nouvelle configuration écrasera les préférences des utilisateurs et ajustements.\r\nÊtes-vous sûr de vouloir continuer ?.
        /// </summary>
        public static string ID_MSG_CONFIG_CONFIRM_IMPORT {
            get {
                return ResourceManager.GetString("ID_MSG_CONFIG_CONFIRM_IMPORT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vos préférences utilisateurs et ajustements ont été sauvés. Vous pouvez transférer ce fichier sur un autre système..
        /// </summary>
        public static string ID_MSG_CONFIG_EXPORT {
            get {
                return ResourceManager.GetString("ID_MSG_CONFIG_EXPORT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vos préférences utilisateurs et ajustements ont été chargés avec succès. Démarrage de la session au prochain lancement..
        /// </summary>
        public static string ID_MSG_CONFIG_IMPORT {
            get {
                return ResourceManager.GetString("ID_MSG_CONFIG_IMPORT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Confirmer le pré-remplissage du côté gauche..
        /// </summary>
        public static string ID_MSG_CONFIRM_FILL_LEFT {
            get {
                return ResourceManager.GetString("ID_MSG_CONFIRM_FILL_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Confirmer le pré-remplissage du côté droit..
        /// </summary>
        public static string ID_MSG_CONFIRM_FILL_RIGHT {
            get {
                return ResourceManager.GetString("ID_MSG_CONFIRM_FILL_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fichier trop volumineux pour être chargé..
        /// </summary>
        public static string ID_MSG_FILE_TOOLARGE {
            get {
                return ResourceManager.GetString("ID_MSG_FILE_TOOLARGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Deux noms de fichiers similaires n&apos;ont pas été autorisés par le processus d&apos;exportation. Les configurations précédentes ont été écrasées..
        /// </summary>
        public static string ID_MSG_OVERWRITE {
            get {
                return ResourceManager.GetString("ID_MSG_OVERWRITE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Echec de l&apos;exportation de la configuration de démarrage.
        /// </summary>
        public static string ID_S_CONFIG_EXPORT {
            get {
                return ResourceManager.GetString("ID_S_CONFIG_EXPORT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Echec de l&apos;importation la configuration de démarrage exportée.
        /// </summary>
        public static string ID_S_CONFIG_IMPORT {
            get {
                return ResourceManager.GetString("ID_S_CONFIG_IMPORT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Echec de lancement de la production en mode semi-autonome.
        /// </summary>
        public static string ID_S_PRODUCTION_START {
            get {
                return ResourceManager.GetString("ID_S_PRODUCTION_START", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Echec de l&apos;enregistrement des paramètres.
        /// </summary>
        public static string ID_S_SAVE_SETTINGS {
            get {
                return ResourceManager.GetString("ID_S_SAVE_SETTINGS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le nom de modèle du côté droit ne correspond pas à celui du côté gauche..
        /// </summary>
        public static string ID_W_INCOMPATIBLE_MODEL {
            get {
                return ResourceManager.GetString("ID_W_INCOMPATIBLE_MODEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun flux de travail par défaut n&apos;est défini..
        /// </summary>
        public static string ID_W_NO_DEF_WORKFLOW {
            get {
                return ResourceManager.GetString("ID_W_NO_DEF_WORKFLOW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez choisir un modèle..
        /// </summary>
        public static string ID_W_NO_MODEL {
            get {
                return ResourceManager.GetString("ID_W_NO_MODEL", resourceCulture);
            }
        }
    }
}
