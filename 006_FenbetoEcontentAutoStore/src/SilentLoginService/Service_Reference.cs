namespace Fenbeto.Econtent.AutoStore.SilentLoginService {
    using System;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SilentLoginClient : System.ServiceModel.ClientBase<Fenbeto.Econtent.AutoStore.SilentLoginService.ISilentLogin>, Fenbeto.Econtent.AutoStore.SilentLoginService.ISilentLogin {
        
        public SilentLoginClient() {
        }
        
        public SilentLoginClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SilentLoginClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SilentLoginClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SilentLoginClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string GetProtocol(string xml) {
            return base.Channel.GetProtocol(xml);
        }
        
        public string GetUserToken(string userName, string password, string domain) {
            return base.Channel.GetUserToken(userName, password, domain);
        }
        
        public string GetXmlModel(string applicationCode) {
            return base.Channel.GetXmlModel(applicationCode);
        }
        
        public string GetDocument(string xml) {
            return base.Channel.GetDocument(xml);
        }
        
        public string GetDocumentFile(string xml) {
            return base.Channel.GetDocumentFile(xml);
        }
        
        public string ExecuteAction(string xml) {
            return base.Channel.ExecuteAction(xml);
        }
        
        public string GetProtocolToUploadFile(string xml) {
            return base.Channel.GetProtocolToUploadFile(xml);
        }
        
        public bool UploadFile(string protocol, string fileName, byte[] fileContent) {
            return base.Channel.UploadFile(protocol, fileName, fileContent);
        }
        
        public void FinishUpload(string protocol) {
            base.Channel.FinishUpload(protocol);
        }
    }
}

namespace Fenbeto.Econtent.AutoStore.SilentLoginService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SilentLoginService.ISilentLogin")]
    public interface ISilentLogin {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISilentLogin/GetProtocol", ReplyAction="http://tempuri.org/ISilentLogin/GetProtocolResponse")]
        string GetProtocol(string xml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISilentLogin/GetUserToken", ReplyAction="http://tempuri.org/ISilentLogin/GetUserTokenResponse")]
        string GetUserToken(string userName, string password, string domain);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISilentLogin/GetXmlModel", ReplyAction="http://tempuri.org/ISilentLogin/GetXmlModelResponse")]
        string GetXmlModel(string applicationCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISilentLogin/GetDocument", ReplyAction="http://tempuri.org/ISilentLogin/GetDocumentResponse")]
        string GetDocument(string xml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISilentLogin/GetDocumentFile", ReplyAction="http://tempuri.org/ISilentLogin/GetDocumentFileResponse")]
        string GetDocumentFile(string xml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISilentLogin/ExecuteAction", ReplyAction="http://tempuri.org/ISilentLogin/ExecuteActionResponse")]
        string ExecuteAction(string xml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISilentLogin/GetProtocolToUploadFile", ReplyAction="http://tempuri.org/ISilentLogin/GetProtocolToUploadFileResponse")]
        string GetProtocolToUploadFile(string xml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISilentLogin/UploadFile", ReplyAction="http://tempuri.org/ISilentLogin/UploadFileResponse")]
        bool UploadFile(string protocol, string fileName, byte[] fileContent);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISilentLogin/FinishUpload", ReplyAction="http://tempuri.org/ISilentLogin/FinishUploadResponse")]
        void FinishUpload(string protocol);
    }
}
