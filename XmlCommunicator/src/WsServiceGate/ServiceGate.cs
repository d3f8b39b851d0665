/*
 * Client proxy for a SOAP service with four operations (LogOn, LogOff, KeepAlive and ProcessXml).
 * Each is sent as a document/literal wrapped call through SoapHttpClientProtocol.Invoke and
 * answered with a single string. It derives from MySoapHttpClientProtocol, so its requests go out
 * without HTTP keep-alive and with a ten-minute timeout. XmlConnector creates it, sets its Url and
 * credentials, and passes the token returned by LogOn into the other three calls.
 */
namespace XmlCommunicator.WsServiceGate
{
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceGateSoap", Namespace="http://vendor.example/webservices/")]
    public class ServiceGate : MySoapHttpClientProtocol {
        
        /// <summary>
        /// XmlConnector sets the URL of the active server before every call.
        /// </summary>
        public ServiceGate() {
        }
        
        /// <summary>
        /// The action URI becomes the SOAPAction header; RequestNamespace with the Wrapped style
        /// makes the request one LogOn element in that namespace, holding the five arguments as
        /// child elements in this order.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/webservices/LogOn", RequestNamespace="http://vendor.example/webservices/", ResponseNamespace="http://vendor.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LogOn(string profile, string username, string password, string language, string options) {
            // Invoke serializes the arguments by parameter name and blocks until the reply
            // arrives; a SOAP fault comes back as a SoapException, which XmlConnector.LogOn wraps.
            object[] results = this.Invoke("LogOn", new object[] {
                        profile,
                        username,
                        password,
                        language,
                        options});
            // The single return element is the first array entry; XmlConnector keeps the part
            // before the first comma and treats empty text or an "ERROR:" prefix as a failed
            // logon.
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/webservices/LogOff", RequestNamespace="http://vendor.example/webservices/", ResponseNamespace="http://vendor.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LogOff(string sessionToken) {
            object[] results = this.Invoke("LogOff", new object[] {
                        sessionToken});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/webservices/KeepAlive", RequestNamespace="http://vendor.example/webservices/", ResponseNamespace="http://vendor.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string KeepAlive(string sessionToken) {
            // XmlConnector converts the reply text to an integer, and both 0 and an "ERROR:"
            // prefix make it log on again.
            object[] results = this.Invoke("KeepAlive", new object[] {
                        sessionToken});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/webservices/ProcessXml", RequestNamespace="http://vendor.example/webservices/", ResponseNamespace="http://vendor.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ProcessXml(string sessionToken, string inputXml) {
            // The XML goes as an ordinary string argument, so it travels escaped inside the SOAP
            // body rather than as nested elements.
            object[] results = this.Invoke("ProcessXml", new object[] {
                        sessionToken,
                        inputXml});
            return ((string)(results[0]));
        }
    }
}
