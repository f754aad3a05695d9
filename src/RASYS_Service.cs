// Proxy of the update web service's system methods, in the wsdl tool's style; its Url comes from app.config.
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
[DebuggerStepThrough()]
[DesignerCategory("code")]
[WebServiceBinding(Name="RASYS_ServiceSoap", Namespace="http://tempuri.org/")]
public partial class RASYS_Service : SoapHttpClientProtocol
{
	public RASYS_Service()
	{
		this.Url = System.Configuration.ConfigurationSettings.AppSettings["RASYS_Service"];
	}

	[SoapDocumentMethod("http://tempuri.org/OpenXMLAssemblies", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
	public bool OpenXMLAssemblies(string SystemID, ref string errMsg, DataSet ds)
	{
		object[] results = this.Invoke("OpenXMLAssemblies", new object[] {SystemID, errMsg, ds});
		errMsg = ((string)(results[1]));
		return ((bool)(results[0]));
	}

	[SoapDocumentMethod("http://tempuri.org/InsertLog", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
	public bool InsertLog(string AgentCode, string activity, ref string errMsg)
	{
		object[] results = this.Invoke("InsertLog", new object[] {AgentCode, activity, errMsg});
		errMsg = ((string)(results[1]));
		return ((bool)(results[0]));
	}
}
