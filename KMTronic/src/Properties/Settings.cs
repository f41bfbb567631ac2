/*
 * Holds the plugin's user-scoped settings, which ApplicationSettingsBase keeps per user and
 * application version: the upgrade flag, the relay setup string, the serial port name and the
 * auto-connect choice. All access goes through one synchronized Default instance.
 */
namespace KMTronic.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        /// <summary>
        /// Synchronized wraps the instance so reads and writes from different threads are
        /// serialized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Defaults to True, so a fresh settings store for a new version makes the plugin
        /// constructor call Upgrade once before clearing the flag.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool upgradeRequired {
            get {
                return ((bool)(this["upgradeRequired"]));
            }
            set {
                this["upgradeRequired"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,<none>,False*0,<none>,False*0,<none>,False*0,<none>,False*")]
        public string outputSetupString {
            get {
                return ((string)(this["outputSetupString"]));
            }
            set {
                this["outputSetupString"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string serialPortName {
            get {
                return ((string)(this["serialPortName"]));
            }
            set {
                this["serialPortName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool connectAutomatically {
            get {
                return ((bool)(this["connectAutomatically"]));
            }
            set {
                this["connectAutomatically"] = value;
            }
        }
    }
}
