namespace PEMCSCGuiWPF.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// The Synchronized wrapper makes reads and writes thread-safe. All code shares this single
        /// instance through Default.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// An empty default is what makes the startup code offer the port picker when
        /// initialization fails.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ComPort {
            get {
                return ((string)(this["ComPort"]));
            }
            set {
                this["ComPort"] = value;
            }
        }
        
        /// <summary>
        /// Default scan is 10 steps of 20 nm, with 0.5 s between steps.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public double ScanStepIncrementNm {
            get {
                return ((double)(this["ScanStepIncrementNm"]));
            }
            set {
                this["ScanStepIncrementNm"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int ScanStepCount {
            get {
                return ((int)(this["ScanStepCount"]));
            }
            set {
                this["ScanStepCount"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double ScanStepDelaySecs {
            get {
                return ((double)(this["ScanStepDelaySecs"]));
            }
            set {
                this["ScanStepDelaySecs"] = value;
            }
        }
        
        /// <summary>
        /// Read by the application at startup to pick the theme; the main window writes it on every
        /// theme toggle.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseDarkSkin {
            get {
                return ((bool)(this["UseDarkSkin"]));
            }
            set {
                this["UseDarkSkin"] = value;
            }
        }
        
        /// <summary>
        /// Both panel flags default to off, so a first run shows only the main controls.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowDebugPanel {
            get {
                return ((bool)(this["ShowDebugPanel"]));
            }
            set {
                this["ShowDebugPanel"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowScanPanel {
            get {
                return ((bool)(this["ShowScanPanel"]));
            }
            set {
                this["ShowScanPanel"] = value;
            }
        }
        
        /// <summary>
        /// Stored by enum member name, so renaming a WavelengthUnit member makes saved values fail
        /// to load.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("nanometers")]
        public global::PEMCSCControl.WavelengthUnit activeWavelengthUnit {
            get {
                return ((global::PEMCSCControl.WavelengthUnit)(this["activeWavelengthUnit"]));
            }
            set {
                this["activeWavelengthUnit"] = value;
            }
        }
        
        /// <summary>
        /// Stored by name like the wavelength unit. The default of wlFraction matches a retardation
        /// default of 0.5, meaning half a wave.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("wlFraction")]
        public global::PEMCSCControl.RetardationUnit activeRetardationUnit {
            get {
                return ((global::PEMCSCControl.RetardationUnit)(this["activeRetardationUnit"]));
            }
            set {
                this["activeRetardationUnit"] = value;
            }
        }
        
        /// <summary>
        /// Interpreted in the saved active unit, not always in nanometres; 633 matches the default
        /// nanometre unit.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("633")]
        public decimal defaultWavelength {
            get {
                return ((decimal)(this["defaultWavelength"]));
            }
            set {
                this["defaultWavelength"] = value;
            }
        }
        
        /// <summary>
        /// Interpreted in the saved retardation unit; 0.5 with wlFraction is half a wave.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public decimal defaultRetSetting {
            get {
                return ((decimal)(this["defaultRetSetting"]));
            }
            set {
                this["defaultRetSetting"] = value;
            }
        }
    }
}
