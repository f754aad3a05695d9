[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void CheckNewAssembliesCompletedEventHandler(object sender, CheckNewAssembliesCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void DownloadXMLCompletedEventHandler(object sender, DownloadXMLCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void GetHostTBCompletedEventHandler(object sender, GetHostTBCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void GetNewAssembliesCompletedEventHandler(object sender, GetNewAssembliesCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void GetNewCodeUpdateCompletedEventHandler(object sender, GetNewCodeUpdateCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void InsertLogCompletedEventHandler(object sender, InsertLogCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void OpenAssembliesCompletedEventHandler(object sender, OpenAssembliesCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void OpenXMLAssembliesCompletedEventHandler(object sender, OpenXMLAssembliesCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.42")]
public delegate void RequestPermissionCompletedEventHandler(object sender, RequestPermissionCompletedEventArgs e);
