namespace WMSDownloader.WsUpdate
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ClientUpdateSoap", Namespace="http://elrolia.cz/webservices/")]
    public partial class ClientUpdate : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public ClientUpdate() {
            this.Url = "http://update-server.example/Develop42A/ClientUpdate.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elrolia.cz/webservices/GetClientManifestInfo", RequestNamespace="http://elrolia.cz/webservices/", ResponseNamespace="http://elrolia.cz/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ClientManifestDescriptor GetClientManifestInfo(string clientAuthor, string clientName) {
            object[] results = this.Invoke("GetClientManifestInfo", new object[] {
                        clientAuthor,
                        clientName});
            return ((ClientManifestDescriptor)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetClientManifestInfo(string clientAuthor, string clientName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetClientManifestInfo", new object[] {
                        clientAuthor,
                        clientName}, callback, asyncState);
        }
        
        /// <remarks/>
        public ClientManifestDescriptor EndGetClientManifestInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ClientManifestDescriptor)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elrolia.cz/webservices/GetClientUpdateInfo", RequestNamespace="http://elrolia.cz/webservices/", ResponseNamespace="http://elrolia.cz/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ClientUpdateDescriptor GetClientUpdateInfo(string platform) {
            object[] results = this.Invoke("GetClientUpdateInfo", new object[] {
                        platform});
            return ((ClientUpdateDescriptor)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetClientUpdateInfo(string platform, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetClientUpdateInfo", new object[] {
                        platform}, callback, asyncState);
        }
        
        /// <remarks/>
        public ClientUpdateDescriptor EndGetClientUpdateInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ClientUpdateDescriptor)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elrolia.cz/webservices/LoadFile", RequestNamespace="http://elrolia.cz/webservices/", ResponseNamespace="http://elrolia.cz/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LoadClientFileDescriptor LoadFile(string platform, string file, string flags) {
            object[] results = this.Invoke("LoadFile", new object[] {
                        platform,
                        file,
                        flags});
            return ((LoadClientFileDescriptor)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLoadFile(string platform, string file, string flags, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LoadFile", new object[] {
                        platform,
                        file,
                        flags}, callback, asyncState);
        }
        
        /// <remarks/>
        public LoadClientFileDescriptor EndLoadFile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((LoadClientFileDescriptor)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elrolia.cz/webservices/LoadPluginFile", RequestNamespace="http://elrolia.cz/webservices/", ResponseNamespace="http://elrolia.cz/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LoadClientFileDescriptor LoadPluginFile(string clientAuthor, string clientName, string pluginAuthor, string pluginName, string fileName, string flags) {
            object[] results = this.Invoke("LoadPluginFile", new object[] {
                        clientAuthor,
                        clientName,
                        pluginAuthor,
                        pluginName,
                        fileName,
                        flags});
            return ((LoadClientFileDescriptor)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLoadPluginFile(string clientAuthor, string clientName, string pluginAuthor, string pluginName, string fileName, string flags, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LoadPluginFile", new object[] {
                        clientAuthor,
                        clientName,
                        pluginAuthor,
                        pluginName,
                        fileName,
                        flags}, callback, asyncState);
        }
        
        /// <remarks/>
        public LoadClientFileDescriptor EndLoadPluginFile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((LoadClientFileDescriptor)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elrolia.cz/webservices/LoadClientFile", RequestNamespace="http://elrolia.cz/webservices/", ResponseNamespace="http://elrolia.cz/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LoadClientFileDescriptor LoadClientFile(string clientAuthor, string clientName, string fileName, string flags) {
            object[] results = this.Invoke("LoadClientFile", new object[] {
                        clientAuthor,
                        clientName,
                        fileName,
                        flags});
            return ((LoadClientFileDescriptor)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLoadClientFile(string clientAuthor, string clientName, string fileName, string flags, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LoadClientFile", new object[] {
                        clientAuthor,
                        clientName,
                        fileName,
                        flags}, callback, asyncState);
        }
        
        /// <remarks/>
        public LoadClientFileDescriptor EndLoadClientFile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((LoadClientFileDescriptor)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elrolia.cz/webservices/GetMessages", RequestNamespace="http://elrolia.cz/webservices/", ResponseNamespace="http://elrolia.cz/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetMessages(string[] codes, string language) {
            object[] results = this.Invoke("GetMessages", new object[] {
                        codes,
                        language});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetMessages(string[] codes, string language, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetMessages", new object[] {
                        codes,
                        language}, callback, asyncState);
        }
        
        /// <remarks/>
        public string[] EndGetMessages(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://elrolia.cz/webservices/")]
    public partial class ClientManifestDescriptor {
        
        private bool wasErrorField;
        
        private byte[] dataField;
        
        /// <remarks/>
        public bool WasError {
            get {
                return this.wasErrorField;
            }
            set {
                this.wasErrorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://elrolia.cz/webservices/")]
    public partial class LoadClientFileDescriptor {
        
        private byte[] dataField;
        
        private string nameField;
        
        private System.DateTime modifiedField;
        
        private bool zipUsedField;
        
        private string errorMessageField;
        
        private string flagsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime Modified {
            get {
                return this.modifiedField;
            }
            set {
                this.modifiedField = value;
            }
        }
        
        /// <remarks/>
        public bool ZipUsed {
            get {
                return this.zipUsedField;
            }
            set {
                this.zipUsedField = value;
            }
        }
        
        /// <remarks/>
        public string ErrorMessage {
            get {
                return this.errorMessageField;
            }
            set {
                this.errorMessageField = value;
            }
        }
        
        /// <remarks/>
        public string Flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://elrolia.cz/webservices/")]
    public partial class ClientUpdateDescriptor {
        
        private byte[] xmlField;
        
        private string[] namesField;
        
        private System.DateTime[] modifiedField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] Xml {
            get {
                return this.xmlField;
            }
            set {
                this.xmlField = value;
            }
        }
        
        /// <remarks/>
        public string[] Names {
            get {
                return this.namesField;
            }
            set {
                this.namesField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime[] Modified {
            get {
                return this.modifiedField;
            }
            set {
                this.modifiedField = value;
            }
        }
    }
}
