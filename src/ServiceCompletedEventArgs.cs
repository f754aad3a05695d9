// The event data of the web service's *Completed delegates (ServiceCompletedDelegates.cs), in the wsdl tool's style.

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public partial class CheckNewAssembliesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
	internal CheckNewAssembliesCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
	{
	}
}

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public partial class DownloadXMLCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
	internal DownloadXMLCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
	{
	}
}

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public partial class GetHostTBCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
	internal GetHostTBCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
	{
	}
}

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public partial class GetNewAssembliesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
	internal GetNewAssembliesCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
	{
	}
}

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public partial class GetNewCodeUpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
	internal GetNewCodeUpdateCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
	{
	}
}

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public partial class InsertLogCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
	internal InsertLogCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
	{
	}
}

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public partial class OpenAssembliesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
	internal OpenAssembliesCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
	{
	}
}

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public partial class OpenXMLAssembliesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
	internal OpenXMLAssembliesCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
	{
	}
}

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public partial class RequestPermissionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
	internal RequestPermissionCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
	{
	}
}
