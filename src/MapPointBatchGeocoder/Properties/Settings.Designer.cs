namespace MapPointBatchGeocoder.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://mappoint-css.partners.extranet.microsoft.com/CustomerData-30/CustomerDataService.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string MapPointBatchGeocoder_MapPointCustomerServices_CustomerDataService {
            get {
                return ((string)(this["MapPointBatchGeocoder_MapPointCustomerServices_CustomerDataService"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://mappoint-cds.live.com/CustomerData-30/CustomerDataService.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string MapPoint_Geocoder_Transformation_MapPointCustomerDataServices_CustomerDataService {
            get {
                return ((string)(this["MapPoint_Geocoder_Transformation_MapPointCustomerDataServices_CustomerDataService"]));
            }
        }
    }
}
