/*
 * Wraps one SOAP operation, GetInfo, which takes two strings and returns a string, in a blocking
 * call and in a Begin/End pair. All three methods hand the operation name and arguments to the
 * inherited Invoke, BeginInvoke or EndInvoke, and the constructor sets the default endpoint.
 */
namespace XmlCommunicator.WsData
{
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DataSoap", Namespace="http://vendor.example/webservices/")]
    public class Data : MySoapHttpClientProtocol {
        
        public Data() {
            this.Url = "http://erp.customer.example/erp/data.asmx";
        }
        
        /// <summary>
        /// Wrapped literal style puts myCode and myValue as child elements of one GetInfo request
        /// element.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://vendor.example/webservices/GetInfo", RequestNamespace="http://vendor.example/webservices/", ResponseNamespace="http://vendor.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetInfo(string myCode, string myValue) {
            // The array follows the parameter order of the attributed method.
            object[] results = this.Invoke("GetInfo", new object[] {
                        myCode,
                        myValue});
            // The first result element holds the returned value.
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetInfo(string myCode, string myValue, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetInfo", new object[] {
                        myCode,
                        myValue}, callback, asyncState);
        }
        
        /// <summary>
        /// Takes the IAsyncResult returned by BeginGetInfo.
        /// </summary>
        public string EndGetInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}
