using System.Web.Services;
using System.Web.Services.Protocols;

namespace ToyChart.com.zalrevex {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    public delegate void GetSerialNumberCompletedEventHandler(object sender, GetSerialNumberCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    public delegate void LogActivityCompletedEventHandler(object sender, LogActivityCompletedEventArgs e);
}
