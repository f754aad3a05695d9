// Stand-in for the update web service and its file server (stubs/UpdateServer): a small working replacement on HttpListener, written from the proxies' calls.
// Usage: mono UpdateServer.exe <port> <folder>. POST (any path): SOAP 1.1 document/literal (http://tempuri.org/), dispatched by the body's
// element: OpenXMLAssemblies / GetNewCodeUpdate write <folder>/XML/ASSEMBLIES.xml / CODEUPDATE.xml, InsertLog appends to <folder>/activity.log;
// each answers true, or false with the exception's message in errMsg. GET: any file under <folder> (Content-Length set; 404 where none).
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace UpdateServer
{
	public static class Program
	{
		const string Tns = "http://tempuri.org/";
		const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
		static readonly object Gate = new object();

		public static int Main(string[] args)
		{
			int port;
			if (args.Length != 2 || !int.TryParse(args[0], out port) || port < 1 || port > 65535)
			{
				Console.Error.WriteLine("Usage: mono UpdateServer.exe <port> <folder>");
				return 2;
			}
			Start(port, args[1]);
			Console.WriteLine("UpdateServer listening on http://127.0.0.1:" + port + "/ serving " + Path.GetFullPath(args[1]));
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		/// <summary>Listens on http://127.0.0.1:port/ and serves folder on a background thread; Stop()/Close() the listener to end it.</summary>
		public static HttpListener Start(int port, string folder)
		{
			string root = Path.GetFullPath(folder);
			Directory.CreateDirectory(root);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(() => Serve(listener, root)) { IsBackground = true, Name = "UpdateServer" }.Start();
			return listener;
		}

		static void Serve(HttpListener listener, string root)
		{
			while (true)
			{
				HttpListenerContext ctx = null;
				try { ctx = listener.GetContext(); }
				catch (Exception) { if (!listener.IsListening) return; }  // stopped or closed: end quietly
				if (ctx == null) continue;
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx, root));
			}
		}

		static void Handle(HttpListenerContext ctx, string root)
		{
			HttpListenerResponse res = ctx.Response;
			try
			{
				string method = ctx.Request.HttpMethod;
				if (method == "POST") Soap(ctx.Request, res, root);
				else if (method == "GET") SendFile(ctx.Request, res, root);
				else res.StatusCode = 405;
			}
			catch (Exception e)
			{
				try { res.StatusCode = 500; } catch (Exception) { }
				Console.Error.WriteLine("UpdateServer: " + ctx.Request.HttpMethod + " " + ctx.Request.RawUrl + ": " + e.Message);
			}
			finally
			{
				try { res.Close(); } catch (Exception) { }
			}
		}

		static void SendFile(HttpListenerRequest req, HttpListenerResponse res, string root)
		{
			string path = Path.Combine(root, Uri.UnescapeDataString(req.Url.AbsolutePath).TrimStart('/'));
			if (!File.Exists(path))
			{
				res.StatusCode = 404;
				return;
			}
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				res.ContentType = path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? "text/xml" : "application/octet-stream";
				res.ContentLength64 = fs.Length;
				fs.CopyTo(res.OutputStream);
			}
		}

		static void Soap(HttpListenerRequest req, HttpListenerResponse res, string root)
		{
			XElement call = null;
			try
			{
				XElement body = XDocument.Load(req.InputStream).Root.Elements().FirstOrDefault(e => e.Name.LocalName == "Body");
				call = body == null ? null : body.Elements().FirstOrDefault();
			}
			catch (XmlException) { }
			string name = call == null ? "" : call.Name.LocalName;
			if (name != "OpenXMLAssemblies" && name != "GetNewCodeUpdate" && name != "InsertLog")
			{
				string reason = call == null ? "No SOAP body call found." : "Unknown method '" + name + "'.";
				Reply(res, 500, w => { w.WriteStartElement("soap", "Fault", SoapNs); w.WriteElementString("faultcode", "soap:Client"); w.WriteElementString("faultstring", reason); w.WriteEndElement(); });
				return;
			}
			Func<string, string> arg = n => (string)call.Elements().FirstOrDefault(e => e.Name.LocalName == n) ?? "";
			bool ok = true;
			string errMsg = "";
			try
			{
				lock (Gate)
				{
					if (name == "OpenXMLAssemblies") ListAssemblies(root, arg("SystemID"));
					else if (name == "GetNewCodeUpdate") ListCodes(root, arg("SystemID"));
					else File.AppendAllText(Path.Combine(root, "activity.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + arg("AgentCode") + "\t" + arg("activity") + Environment.NewLine);
				}
			}
			catch (Exception e)
			{
				ok = false;
				errMsg = e.Message;
			}
			Reply(res, 200, w =>
			{
				w.WriteStartElement(name + "Response", Tns);
				w.WriteElementString(name + "Result", Tns, ok ? "true" : "false");
				w.WriteElementString("errMsg", Tns, errMsg);
				w.WriteEndElement();
			});
		}

		static void Reply(HttpListenerResponse res, int status, Action<XmlWriter> content)
		{
			MemoryStream ms = new MemoryStream();
			using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
			{
				w.WriteStartDocument();
				w.WriteStartElement("soap", "Envelope", SoapNs);
				w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
				w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
				w.WriteStartElement("soap", "Body", SoapNs);
				content(w);
				w.WriteEndDocument();
			}
			res.StatusCode = status;
			res.ContentType = "text/xml; charset=utf-8";
			res.ContentLength64 = ms.Length;
			ms.WriteTo(res.OutputStream);
		}

		static void ListAssemblies(string root, string systemId)
		{
			DataTable t = NewTable("SYSTEMDLL", "systemid", typeof(string), "dllname", typeof(string), "datemodify", typeof(DateTime),
				"major", typeof(int), "minor", typeof(int), "build", typeof(int), "revision", typeof(int));
			foreach (FileInfo f in Files(root, "Assemblies", systemId, ".dll", ".exe"))
			{
				FileVersionInfo v = FileVersionInfo.GetVersionInfo(f.FullName);
				t.Rows.Add(systemId, f.Name, f.LastWriteTime, v.FileMajorPart, v.FileMinorPart, v.FileBuildPart, v.FilePrivatePart);
			}
			Save(root, t, "ASSEMBLIES.xml");
		}

		static void ListCodes(string root, string systemId)
		{
			DataTable t = NewTable("CODEUPDATE", "systemid", typeof(string), "tablename", typeof(string), "last_update", typeof(DateTime));
			foreach (FileInfo f in Files(root, "Codes", systemId, ".xml"))
				t.Rows.Add(systemId, Path.GetFileNameWithoutExtension(f.Name), f.LastWriteTime);
			Save(root, t, "CODEUPDATE.xml");
		}

		static DataTable NewTable(string name, params object[] columns)
		{
			DataTable t = new DataTable(name);
			for (int i = 0; i < columns.Length; i += 2)
				t.Columns.Add((string)columns[i], (Type)columns[i + 1]);
			return t;
		}

		// The files of <root>/<kind>/<systemId> with one of the extensions (any case), by name; none where the folder is missing.
		static FileInfo[] Files(string root, string kind, string systemId, params string[] extensions)
		{
			DirectoryInfo dir = new DirectoryInfo(Path.Combine(root, kind, systemId));
			if (!dir.Exists) return new FileInfo[0];
			return dir.GetFiles().Where(f => extensions.Any(x => f.Extension.Equals(x, StringComparison.OrdinalIgnoreCase)))
				.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase).ToArray();
		}

		static void Save(string root, DataTable t, string file)
		{
			DataSet ds = new DataSet("NewDataSet");
			ds.Tables.Add(t);
			ds.WriteXml(Path.Combine(Directory.CreateDirectory(Path.Combine(root, "XML")).FullName, file), XmlWriteMode.WriteSchema);
		}
	}
}
