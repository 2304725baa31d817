namespace TELDETRO.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.6.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=|DataDirectory|\\DatabaseTeldeTro.sdf")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        public string DatabaseTeldeTroConnectionString {
            get {
                return ((string)(this["DatabaseTeldeTroConnectionString"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=(LocalDB)\\v11.0;AttachDbFilename=|DataDirectory|\\LocalDatabase.mdf;I" +
            "ntegrated Security=True")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        public string LocalDatabaseConnectionString {
            get {
                return ((string)(this["LocalDatabaseConnectionString"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("TELDETRO")]
        public string appName {
            get {
                return ((string)(this["appName"]));
            }
        }
        
        /// <summary>
        /// Nom de l'animation d'attente (Data/images/&lt;loadImageId&gt;.gif).
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("loading")]
        public string loadImageId {
            get {
                return ((string)(this["loadImageId"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Aucun défaut BSI")]
        public string nodefoundbsidtc {
            get {
                return ((string)(this["nodefoundbsidtc"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Lecture des défauts terminée")]
        public string panneAutoOk {
            get {
                return ((string)(this["panneAutoOk"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Gardez le contact mis; vous pourrez débrancher l'interface à la fin de la session.")]
        public string panneDebrancherInterface {
            get {
                return ((string)(this["panneDebrancherInterface"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Réponse du BSI illisible")]
        public string panneDefautRetourColon {
            get {
                return ((string)(this["panneDefautRetourColon"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Effacer les défauts du BSI et terminer la session de diagnostic ?")]
        public string panneIntructions2 {
            get {
                return ((string)(this["panneIntructions2"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Identification du BSI...")]
        public string panneRapidVerificationAuth {
            get {
                return ((string)(this["panneRapidVerificationAuth"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Lecture des codes défaut...")]
        public string panneRapidVerificationDTC {
            get {
                return ((string)(this["panneRapidVerificationDTC"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Des défauts ne sont pas connus de la base. Ouvrir la page des défauts hors session ?")]
        public string panneRapidVerificationDTCAlertMsg {
            get {
                return ((string)(this["panneRapidVerificationDTCAlertMsg"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Connexion au BSI...")]
        public string panneRapidVerificationStart {
            get {
                return ((string)(this["panneRapidVerificationStart"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Lecture des descriptions des défauts...")]
        public string panneRapidVerificationSupDef {
            get {
                return ((string)(this["panneRapidVerificationSupDef"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Défauts présents")]
        public string panneRapideBsiDefInd {
            get {
                return ((string)(this["panneRapideBsiDefInd"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Aucun défaut")]
        public string panneRapideBsiNoDef {
            get {
                return ((string)(this["panneRapideBsiNoDef"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("BSI sans réponse ou non compatible")]
        public string panneRapideBsiNotCompatibles {
            get {
                return ((string)(this["panneRapideBsiNotCompatibles"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Défauts effacés, session terminée")]
        public string panneRefreshCompleted {
            get {
                return ((string)(this["panneRefreshCompleted"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Effacement des défauts...")]
        public string panneRefreshStart {
            get {
                return ((string)(this["panneRefreshStart"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Fin de la session")]
        public string panneRefreshStop {
            get {
                return ((string)(this["panneRefreshStop"]));
            }
        }
        
        /// <summary>
        /// Page des défauts hors session; dtc_Bsi y ajoute "Title;Prefix&amp;" par défaut.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("pack://application:,,,/src/Page/dtc_offsession.xaml?")]
        public string panneUrlEffacerCDMT {
            get {
                return ((string)(this["panneUrlEffacerCDMT"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Aucun code défaut trouvé")]
        public string txt_NotDtcFound {
            get {
                return ((string)(this["txt_NotDtcFound"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Inconnu")]
        public string unknown {
            get {
                return ((string)(this["unknown"]));
            }
        }
    }
}
