// Proxy of the update web service's code table method, in the wsdl tool's style; its Url comes from app.config.
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
[DebuggerStepThrough()]
[DesignerCategory("code")]
[WebServiceBinding(Name="RACODE_ServiceSoap", Namespace="http://tempuri.org/")]
public partial class RACODE_Service : SoapHttpClientProtocol
{
	public RACODE_Service()
	{
		this.Url = System.Configuration.ConfigurationSettings.AppSettings["RACODE_Service"];
	}

	[SoapDocumentMethod("http://tempuri.org/GetNewCodeUpdate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
	public bool GetNewCodeUpdate(string SystemID, ref string errMsg, DataSet ds)
	{
		object[] results = this.Invoke("GetNewCodeUpdate", new object[] {SystemID, errMsg, ds});
		errMsg = ((string)(results[1]));
		return ((bool)(results[0]));
	}
}
