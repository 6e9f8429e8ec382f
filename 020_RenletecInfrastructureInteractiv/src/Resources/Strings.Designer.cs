namespace Renletec.Infrastructure.Interactivity.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Diese Klasse wurde automatisch von der StronglyTypedResourceBuilder-Klasse generiert
    // mittels eines Tools wie ResGen oder Visual Studio.
    // Um Änderungen hinzuzufügen oder zu entfernen, bearbeiten Sie die ResX-Datei und führen Sie ResGen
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renletec.Infrastructure.Interactivity.Resources.Strings", typeof(Strings).Assembly);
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
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dokument ähnelt.
        /// </summary>
        public static string ID_CAMERAPRESET_DOCUMENT {
            get {
                return ResourceManager.GetString("ID_CAMERAPRESET_DOCUMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dokument ähnelt.
        /// </summary>
        public static string ID_CAMERAPRESET_FILENAME_DOCUMENT {
            get {
                return ResourceManager.GetString("ID_CAMERAPRESET_FILENAME_DOCUMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Foam ähnelt.
        /// </summary>
        public static string ID_CAMERAPRESET_FILENAME_FOAM {
            get {
                return ResourceManager.GetString("ID_CAMERAPRESET_FILENAME_FOAM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Foot ähnelt.
        /// </summary>
        public static string ID_CAMERAPRESET_FILENAME_FOOT {
            get {
                return ResourceManager.GetString("ID_CAMERAPRESET_FILENAME_FOOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Foam ähnelt.
        /// </summary>
        public static string ID_CAMERAPRESET_FOAM {
            get {
                return ResourceManager.GetString("ID_CAMERAPRESET_FOAM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Foot ähnelt.
        /// </summary>
        public static string ID_CAMERAPRESET_FOOT {
            get {
                return ResourceManager.GetString("ID_CAMERAPRESET_FOOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Scanvorgang ähnelt.
        /// </summary>
        public static string ID_CAPTION_CAMERA {
            get {
                return ResourceManager.GetString("ID_CAPTION_CAMERA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dateisystem durchsuchen ähnelt.
        /// </summary>
        public static string ID_CAPTION_FILEBROWSER {
            get {
                return ResourceManager.GetString("ID_CAPTION_FILEBROWSER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tastatur ähnelt.
        /// </summary>
        public static string ID_CAPTION_KEYBOARD {
            get {
                return ResourceManager.GetString("ID_CAPTION_KEYBOARD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Medien durchsuchen ähnelt.
        /// </summary>
        public static string ID_CAPTION_MEDIA_BROWSER {
            get {
                return ResourceManager.GetString("ID_CAPTION_MEDIA_BROWSER", resourceCulture);
            }
        }

        public static string ID_CAPTION_SCANNER {
            get {
                return ResourceManager.GetString("ID_CAPTION_SCANNER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Schuhgröße ähnelt.
        /// </summary>
        public static string ID_CAPTION_SHOE_SIZE {
            get {
                return ResourceManager.GetString("ID_CAPTION_SHOE_SIZE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aufnehmen ähnelt.
        /// </summary>
        public static string ID_CAPTURE {
            get {
                return ResourceManager.GetString("ID_CAPTURE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sind Sie sicher, dass Sie fortfahren möchten? Daten werden womöglich verloren ähnelt.
        /// </summary>
        public static string ID_CONTINUE_NAVIGATION {
            get {
                return ResourceManager.GetString("ID_CONTINUE_NAVIGATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Konfiguration exportieren ähnelt.
        /// </summary>
        public static string ID_EXPORT_CONFIG {
            get {
                return ResourceManager.GetString("ID_EXPORT_CONFIG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Automatische Füllung ähnelt.
        /// </summary>
        public static string ID_FILL_EMPTY_ACTION_ALWAYSFILL {
            get {
                return ResourceManager.GetString("ID_FILL_EMPTY_ACTION_ALWAYSFILL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nachfragen ähnelt.
        /// </summary>
        public static string ID_FILL_EMPTY_ACTION_ASK {
            get {
                return ResourceManager.GetString("ID_FILL_EMPTY_ACTION_ASK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Keine Füllung ähnelt.
        /// </summary>
        public static string ID_FILL_EMPTY_ACTION_NEVERFILL {
            get {
                return ResourceManager.GetString("ID_FILL_EMPTY_ACTION_NEVERFILL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alle Dateien ähnelt.
        /// </summary>
        public static string ID_FILTER_ALL {
            get {
                return ResourceManager.GetString("ID_FILTER_ALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die *.fifx |*.fifx ähnelt.
        /// </summary>
        public static string ID_FILTER_FIFX {
            get {
                return ResourceManager.GetString("ID_FILTER_FIFX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die *.jpeg;*.jpg;*.png;*.bmp;*.gif |*.jpeg;*.jpg;*.png;*.bmp;*.gif ähnelt.
        /// </summary>
        public static string ID_FILTER_IMAGE {
            get {
                return ResourceManager.GetString("ID_FILTER_IMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die *.reg |*.reg ähnelt.
        /// </summary>
        public static string ID_FILTER_MC_REG {
            get {
                return ResourceManager.GetString("ID_FILTER_MC_REG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Version: {0} ähnelt.
        /// </summary>
        public static string ID_FMT_INFO_PRODUCTVERSION {
            get {
                return ResourceManager.GetString("ID_FMT_INFO_PRODUCTVERSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Konfiguration importieren ähnelt.
        /// </summary>
        public static string ID_IMPORT_CONFIG {
            get {
                return ResourceManager.GetString("ID_IMPORT_CONFIG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Existierende Dateien überschreiben ähnelt.
        /// </summary>
        public static string ID_OVERWRITE {
            get {
                return ResourceManager.GetString("ID_OVERWRITE", resourceCulture);
            }
        }
        
        public static string ID_PRINTHARDNESS_HARD {
            get {
                return ResourceManager.GetString("ID_PRINTHARDNESS_HARD", resourceCulture);
            }
        }
        
        public static string ID_PRINTHARDNESS_NORMAL {
            get {
                return ResourceManager.GetString("ID_PRINTHARDNESS_NORMAL", resourceCulture);
            }
        }
        
        public static string ID_PRINTHARDNESS_SOFT {
            get {
                return ResourceManager.GetString("ID_PRINTHARDNESS_SOFT", resourceCulture);
            }
        }
        
        public static string ID_PRINTHARDNESS_VERYHARD {
            get {
                return ResourceManager.GetString("ID_PRINTHARDNESS_VERYHARD", resourceCulture);
            }
        }
        
        public static string ID_PRINTHARDNESS_VERYSOFT {
            get {
                return ResourceManager.GetString("ID_PRINTHARDNESS_VERYSOFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Neu laden ähnelt.
        /// </summary>
        public static string ID_RELOAD {
            get {
                return ResourceManager.GetString("ID_RELOAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hoch ähnelt.
        /// </summary>
        public static string ID_RESOLUTION_HIGH {
            get {
                return ResourceManager.GetString("ID_RESOLUTION_HIGH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Niedrig ähnelt.
        /// </summary>
        public static string ID_RESOLUTION_LOW {
            get {
                return ResourceManager.GetString("ID_RESOLUTION_LOW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Medium ähnelt.
        /// </summary>
        public static string ID_RESOLUTION_MEDIUM {
            get {
                return ResourceManager.GetString("ID_RESOLUTION_MEDIUM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Linken Fuß speichern ähnelt.
        /// </summary>
        public static string ID_SAVE_LEFT {
            get {
                return ResourceManager.GetString("ID_SAVE_LEFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Rechten Fuß speichern ähnelt.
        /// </summary>
        public static string ID_SAVE_RIGHT {
            get {
                return ResourceManager.GetString("ID_SAVE_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Scannen ähnelt.
        /// </summary>
        public static string ID_SCAN {
            get {
                return ResourceManager.GetString("ID_SCAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kopieren ähnelt.
        /// </summary>
        public static string ID_SHORTCUT_COPY {
            get {
                return ResourceManager.GetString("ID_SHORTCUT_COPY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kontur exportieren ähnelt.
        /// </summary>
        public static string ID_SHORTCUT_EXPORT {
            get {
                return ResourceManager.GetString("ID_SHORTCUT_EXPORT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Allgemein ähnelt.
        /// </summary>
        public static string ID_SHORTCUT_GROUP_GLOBAL {
            get {
                return ResourceManager.GetString("ID_SHORTCUT_GROUP_GLOBAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Navigation ähnelt.
        /// </summary>
        public static string ID_SHORTCUT_GROUP_NAVIGATION {
            get {
                return ResourceManager.GetString("ID_SHORTCUT_GROUP_NAVIGATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sonstige ähnelt.
        /// </summary>
        public static string ID_SHORTCUT_GROUP_OTHER {
            get {
                return ResourceManager.GetString("ID_SHORTCUT_GROUP_OTHER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Schnellaktion ähnelt.
        /// </summary>
        public static string ID_SHORTCUT_GROUP_QUICKACTION {
            get {
                return ResourceManager.GetString("ID_SHORTCUT_GROUP_QUICKACTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Konfiguration importieren ähnelt.
        /// </summary>
        public static string ID_SHORTCUT_IMPORT {
            get {
                return ResourceManager.GetString("ID_SHORTCUT_IMPORT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Projekt laden ähnelt.
        /// </summary>
        public static string ID_SHORTCUT_LOAD {
            get {
                return ResourceManager.GetString("ID_SHORTCUT_LOAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Neu ähnelt.
        /// </summary>
        public static string ID_SHORTCUT_NEW {
            get {
                return ResourceManager.GetString("ID_SHORTCUT_NEW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Speichern ähnelt.
        /// </summary>
        public static string ID_SHORTCUT_SAVE {
            get {
                return ResourceManager.GetString("ID_SHORTCUT_SAVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Rückgängig ähnelt.
        /// </summary>
        public static string ID_SHORTCUT_UNDO {
            get {
                return ResourceManager.GetString("ID_SHORTCUT_UNDO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Start ähnelt.
        /// </summary>
        public static string ID_START {
            get {
                return ResourceManager.GetString("ID_START", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bitte drücken Sie die gewünschte Tastenkombination, um das Kommando {0} neu zu belegen. ähnelt.
        /// </summary>
        public static string ID_TEXT_ASSIGN_SHORTCUT {
            get {
                return ResourceManager.GetString("ID_TEXT_ASSIGN_SHORTCUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sind Sie sicher, dass Sie fortfahren möchten? Daten werden womöglich verloren ähnelt.
        /// </summary>
        public static string ID_TEXT_CONFIRM_NAVIGATION {
            get {
                return ResourceManager.GetString("ID_TEXT_CONFIRM_NAVIGATION", resourceCulture);
            }
        }
        
        public static string ID_TEXT_DEVICE {
            get {
                return ResourceManager.GetString("ID_TEXT_DEVICE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ein Fehler ist aufgetreten: ähnelt.
        /// </summary>
        public static string ID_TEXT_ERROR_INFO {
            get {
                return ResourceManager.GetString("ID_TEXT_ERROR_INFO", resourceCulture);
            }
        }
        
        public static string ID_TEXT_FILE {
            get {
                return ResourceManager.GetString("ID_TEXT_FILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Druckhärte ähnelt.
        /// </summary>
        public static string ID_TEXT_PRINT_HARDNESS {
            get {
                return ResourceManager.GetString("ID_TEXT_PRINT_HARDNESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Produktion um auszufüllende Zone ergänzen ähnelt.
        /// </summary>
        public static string ID_TEXT_PRODUCTION_FILL_EMPTY_ACTION {
            get {
                return ResourceManager.GetString("ID_TEXT_PRODUCTION_FILL_EMPTY_ACTION", resourceCulture);
            }
        }
        
        public static string ID_TEXT_RESOLUTION {
            get {
                return ResourceManager.GetString("ID_TEXT_RESOLUTION", resourceCulture);
            }
        }
        
        public static string ID_TEXT_SHORTCUTS {
            get {
                return ResourceManager.GetString("ID_TEXT_SHORTCUTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ansicht ähnelt.
        /// </summary>
        public static string ID_TEXT_VIEW {
            get {
                return ResourceManager.GetString("ID_TEXT_VIEW", resourceCulture);
            }
        }
        
        public static string ID_TEXT_VIEW_GRID {
            get {
                return ResourceManager.GetString("ID_TEXT_VIEW_GRID", resourceCulture);
            }
        }
        
        public static string ID_TEXT_VIEW_LIST {
            get {
                return ResourceManager.GetString("ID_TEXT_VIEW_LIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Abbrechen ähnelt.
        /// </summary>
        public static string ID_TIP_ACTION_CANCEL {
            get {
                return ResourceManager.GetString("ID_TIP_ACTION_CANCEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Weiter ähnelt.
        /// </summary>
        public static string ID_TIP_ACTION_CONTINUE {
            get {
                return ResourceManager.GetString("ID_TIP_ACTION_CONTINUE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Überschreiben ähnelt.
        /// </summary>
        public static string ID_TIP_ACTION_OVERWRITE {
            get {
                return ResourceManager.GetString("ID_TIP_ACTION_OVERWRITE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Neu laden ähnelt.
        /// </summary>
        public static string ID_TIP_ACTION_RELOAD {
            get {
                return ResourceManager.GetString("ID_TIP_ACTION_RELOAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Speichern ähnelt.
        /// </summary>
        public static string ID_TIP_ACTION_SAVE {
            get {
                return ResourceManager.GetString("ID_TIP_ACTION_SAVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Neu zuweisen ähnelt.
        /// </summary>
        public static string ID_TIP_ASSIGN {
            get {
                return ResourceManager.GetString("ID_TIP_ASSIGN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Durchsuchen ähnelt.
        /// </summary>
        public static string ID_TIP_BROWSE {
            get {
                return ResourceManager.GetString("ID_TIP_BROWSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Voreinstellung von Kamera {0} {1} ähnelt.
        /// </summary>
        public static string ID_TIP_CAMERAPRESET {
            get {
                return ResourceManager.GetString("ID_TIP_CAMERAPRESET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tooltip Text exportieren ähnelt.
        /// </summary>
        public static string ID_TIP_EXPORT_CONFIG {
            get {
                return ResourceManager.GetString("ID_TIP_EXPORT_CONFIG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tooltip Text importieren ähnelt.
        /// </summary>
        public static string ID_TIP_IMPORT_CONFIG {
            get {
                return ResourceManager.GetString("ID_TIP_IMPORT_CONFIG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tooltip Text L / R Split ähnelt.
        /// </summary>
        public static string ID_TIP_LR_SPLIT {
            get {
                return ResourceManager.GetString("ID_TIP_LR_SPLIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tooltip Text spiegeln ähnelt.
        /// </summary>
        public static string ID_TIP_MIRROR {
            get {
                return ResourceManager.GetString("ID_TIP_MIRROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tooltip Text entfernen ähnelt.
        /// </summary>
        public static string ID_TIP_REMOVE {
            get {
                return ResourceManager.GetString("ID_TIP_REMOVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tooltip Text hohe Auflösung ähnelt.
        /// </summary>
        public static string ID_TIP_RESOLUTION_HIGH {
            get {
                return ResourceManager.GetString("ID_TIP_RESOLUTION_HIGH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tooltip Text niedrige Auflösung ähnelt.
        /// </summary>
        public static string ID_TIP_RESOLUTION_LOW {
            get {
                return ResourceManager.GetString("ID_TIP_RESOLUTION_LOW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tooltip Text mittlere Auflösung ähnelt.
        /// </summary>
        public static string ID_TIP_RESOLUTION_MEDIUM {
            get {
                return ResourceManager.GetString("ID_TIP_RESOLUTION_MEDIUM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tooltip Text drehen ähnelt.
        /// </summary>
        public static string ID_TIP_ROTATE {
            get {
                return ResourceManager.GetString("ID_TIP_ROTATE", resourceCulture);
            }
        }
    }
}
