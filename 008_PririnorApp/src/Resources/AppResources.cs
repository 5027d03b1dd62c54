namespace Pririnor.App.Resources {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppResources {
        
        /// <summary>
        /// Created lazily on first access without a lock; a race may build two managers, but both
        /// load the same resources.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null means lookups use the thread's current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The base name must match the embedded .resx manifest name, or every getter below
                // returns null.
                if (object.Equals(null, resourceMan)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pririnor.App.Resources.AppResources", typeof(AppResources).Assembly);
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
        ///   Sucht eine lokalisierte Zeichenfolge, die Dutch ähnelt.
        /// </summary>
        public static string App_Language_Dutch {
            get {
                // GetString returns null when the key is missing for all cultures.
                return ResourceManager.GetString("App_Language_Dutch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die English ähnelt.
        /// </summary>
        public static string App_Language_English {
            get {
                return ResourceManager.GetString("App_Language_English", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Español ähnelt.
        /// </summary>
        public static string App_Language_Espanol {
            get {
                return ResourceManager.GetString("App_Language_Espanol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Français ähnelt.
        /// </summary>
        public static string App_Language_French {
            get {
                return ResourceManager.GetString("App_Language_French", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Deutsch ähnelt.
        /// </summary>
        public static string App_Language_German {
            get {
                return ResourceManager.GetString("App_Language_German", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Portuguese ähnelt.
        /// </summary>
        public static string App_Language_Portugal {
            get {
                return ResourceManager.GetString("App_Language_Portugal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Türkçe ähnelt.
        /// </summary>
        public static string App_Language_Turkish {
            get {
                return ResourceManager.GetString("App_Language_Turkish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die System language ähnelt.
        /// </summary>
        public static string App_System_Language {
            get {
                return ResourceManager.GetString("App_System_Language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die An error occured, restarting application. Please try again if the error persists! ähnelt.
        /// </summary>
        public static string AppFatalError_Text {
            get {
                return ResourceManager.GetString("AppFatalError_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die PRIRINOR FenbeNix ähnelt.
        /// </summary>
        public static string AppFatalError_Title {
            get {
                return ResourceManager.GetString("AppFatalError_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The last backup was incomplete or aborted. Restore operations might not restore the full set of previously backed up data ähnelt.
        /// </summary>
        public static string BackupAndRestore_LastBackupIncomplete {
            get {
                return ResourceManager.GetString("BackupAndRestore_LastBackupIncomplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Get Restore Meta data failed ähnelt.
        /// </summary>
        public static string BackupAndRestore_RestoreGetMetadataFailed_Caption {
            get {
                return ResourceManager.GetString("BackupAndRestore_RestoreGetMetadataFailed_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Get Restore Meta data failed ähnelt.
        /// </summary>
        public static string BackupAndRestore_RestoreGetMetadataFailed_Text {
            get {
                return ResourceManager.GetString("BackupAndRestore_RestoreGetMetadataFailed_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die %s has been copied to the folder &apos;/users/%s/%s&apos; ähnelt.
        /// </summary>
        public static string CameraUpload_AutoPlayHandler_Text {
            get {
                return ResourceManager.GetString("CameraUpload_AutoPlayHandler_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error while communicating ähnelt.
        /// </summary>
        public static string Ipc_Failure_Caption {
            get {
                return ResourceManager.GetString("Ipc_Failure_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die An error occured communicating with application. Please try again if the error persists ähnelt.
        /// </summary>
        public static string Ipc_Failure_Text {
            get {
                return ResourceManager.GetString("Ipc_Failure_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die FenbeNix ähnelt.
        /// </summary>
        public static string OfficeCloudStorageService_DisplayName {
            get {
                return ResourceManager.GetString("OfficeCloudStorageService_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die signalize Explorer integration with PRIRINOR FenbeNix ähnelt.
        /// </summary>
        public static string Settings_TriViewer_RootName {
            get {
                return ResourceManager.GetString("Settings_TriViewer_RootName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The file contains leading or trailing white space ähnelt.
        /// </summary>
        public static string SyncErrors_WhiteSpaceInFileInfo {
            get {
                return ResourceManager.GetString("SyncErrors_WhiteSpaceInFileInfo", resourceCulture);
            }
        }
    }
}
