namespace ToyChart.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool IsPersonalPortfolio {
            get {
                return ((bool)(this["IsPersonalPortfolio"]));
            }
            set {
                this["IsPersonalPortfolio"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("%SYSTEMDRIVE%\\Portfolio\\")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string PersonalPortfolioFolder {
            get {
                return ((string)(this["PersonalPortfolioFolder"]));
            }
            set {
                this["PersonalPortfolioFolder"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("2008-03-23")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.DateTime DownloadStartDate {
            get {
                return ((global::System.DateTime)(this["DownloadStartDate"]));
            }
            set {
                this["DownloadStartDate"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("2008-12-31")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.DateTime DownloadEndDatetime {
            get {
                return ((global::System.DateTime)(this["DownloadEndDatetime"]));
            }
            set {
                this["DownloadEndDatetime"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool IsDownloadAllStocks {
            get {
                return ((bool)(this["IsDownloadAllStocks"]));
            }
            set {
                this["IsDownloadAllStocks"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("%SYSTEMDRIVE%\\StockData\\")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string OutputPath {
            get {
                return ((string)(this["OutputPath"]));
            }
            set {
                this["OutputPath"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://updates.example/updater.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string ToyChart_com_zalrevex_Updater {
            get {
                return ((string)(this["ToyChart_com_zalrevex_Updater"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool IsDownloadSP500Stocks {
            get {
                return ((bool)(this["IsDownloadSP500Stocks"]));
            }
            set {
                this["IsDownloadSP500Stocks"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool IsDownloadRussell3000Stocks {
            get {
                return ((bool)(this["IsDownloadRussell3000Stocks"]));
            }
            set {
                this["IsDownloadRussell3000Stocks"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("IndexCompanyMapping.csv")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string AllIndexCompanyFileName {
            get {
                return ((string)(this["AllIndexCompanyFileName"]));
            }
            set {
                this["AllIndexCompanyFileName"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("SectorIndustryCompanyMapping.csv")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string AllSectorIndustryCompanyFileName {
            get {
                return ((string)(this["AllSectorIndustryCompanyFileName"]));
            }
            set {
                this["AllSectorIndustryCompanyFileName"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("SP500IndexCompanyMapping.csv")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string SP500IndexCompanyFileName {
            get {
                return ((string)(this["SP500IndexCompanyFileName"]));
            }
            set {
                this["SP500IndexCompanyFileName"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("SP500SectorIndustryCompanyMapping.csv")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string SP500SectorIndustryCompanyFileName {
            get {
                return ((string)(this["SP500SectorIndustryCompanyFileName"]));
            }
            set {
                this["SP500SectorIndustryCompanyFileName"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Russell3000IndexCompanyMapping.csv")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string Russell3000IndexCompanyFileName {
            get {
                return ((string)(this["Russell3000IndexCompanyFileName"]));
            }
            set {
                this["Russell3000IndexCompanyFileName"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Russell3000SectorIndustryCompanyMapping.csv")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string Russell3000SectorIndustryCompanyFileName {
            get {
                return ((string)(this["Russell3000SectorIndustryCompanyFileName"]));
            }
            set {
                this["Russell3000SectorIndustryCompanyFileName"] = value;
            }
        }
    }
}
