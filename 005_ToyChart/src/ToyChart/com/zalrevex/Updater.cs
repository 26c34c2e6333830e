using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace ToyChart.com.zalrevex {
    
    
    /// <summary>
    /// Client proxy of the update web service: registers the user and reports the use of a version,
    /// answering the address of a newer version when there is one.
    /// </summary>
    [WebServiceBinding(Name = "UpdaterSoap", Namespace = "http://tempuri.org/")]
    public partial class Updater : SoapHttpClientProtocol {
        
        /// <summary>
        /// The service address comes from the application settings, so it can be changed without
        /// rebuilding.
        /// </summary>
        public Updater() {
            this.Url = global::ToyChart.Properties.Settings.Default.ToyChart_com_zalrevex_Updater;
        }
        
        /// <summary>
        /// Gets the serial number of this installation.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetSerialNumber", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetSerialNumber(string version, string email) {
            // Invoke finds the SOAP settings of the calling method by this name, so the string
            // must match the method's own name. A SOAP fault from the service is thrown here as an
            // exception.
            object[] results = this.Invoke("GetSerialNumber", new object[] { version, email });
            // The wrapped response carries the single return value as the first element.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Logs the use of a version; returns the address of a newer version, or an empty string.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/LogActivity", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string LogActivity(string serialNumber, string version) {
            object[] results = this.Invoke("LogActivity", new object[] { serialNumber, version });
            return ((string)(results[0]));
        }
    }
    
    public partial class GetSerialNumberCompletedEventArgs : AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetSerialNumberCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                // Throws if the call failed or was cancelled, instead of returning a result that
                // was never set.
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    public partial class LogActivityCompletedEventArgs : AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LogActivityCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                // Throws if the call failed or was cancelled, instead of returning a result that
                // was never set.
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}
