// Test helpers: each test runs again in a child process started in the program's folder (so that Application.StartupPath,
// the base directory and the working folder meet, as when the program starts there), against the update-server stand-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using SelfUpdater;
using Xunit;

namespace SelfUpdater.Tests
{
	public static class TestProgram
	{
		public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
		public static readonly string ServerDir = Path.Combine(Dir, "server");
		static bool inChild;
		static HttpListener server;

		// Child: runs one test method, named by its class and its name.
		[STAThread]
		public static int Main(string[] args)
		{
			inChild = true;
			try
			{
				Type type = typeof(TestProgram).Assembly.GetType(args[0]);
				type.GetMethod(args[1]).Invoke(Activator.CreateInstance(type), null);
				return 0;
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(e.InnerException);
				return 1;
			}
		}

		/// <summary>
		/// In the test runner: runs the calling test in a child process and returns true; in the child: prepares a clean
		/// program folder and a running update server, and returns false so that the test's body runs.
		/// </summary>
		public static bool RunInProgramFolder(object test, [CallerMemberName] string name = null)
		{
			if (inChild)
			{
				Reset();
				return false;
			}
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, "SelfUpdater.Tests.exe") + "\" " + test.GetType().FullName + " " + name);
			psi.WorkingDirectory = Dir;
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process p = Process.Start(psi))
			{
				System.Threading.Tasks.Task<string> output = p.StandardOutput.ReadToEndAsync();
				bool ended = p.WaitForExit(120000);
				if (!ended) p.Kill();
				Assert.True(ended && p.ExitCode == 0, (ended ? "" : "Timed out.\n") + output.Result);
			}
			return true;
		}

		static void Reset()
		{
			Environment.CurrentDirectory = Dir;
			foreach (string d in new[] { "server", "XML", "PATCH_TEMP", "BACKUP", "SYSTEM_BACKUP", "TEMP", "DownloadCode", "Log", "UPMGR", "RASYS", "system" })
				if (Directory.Exists(Path.Combine(Dir, d))) Directory.Delete(Path.Combine(Dir, d), true);
			foreach (string f in new[] { "UPMGR.xml", "RASYS.xml", "patcher.log", "test.ini", "InitializedDLL.dll" })
				File.Delete(Path.Combine(Dir, f));
			Directory.CreateDirectory(ServerDir);
			server = UpdateServer.Program.Start(8091, ServerDir);
		}

		/// <summary>Puts a copy of a file of the test folder on the server as Assemblies/systemId/name, dated now.</summary>
		public static void ServerHolds(string systemId, string name, string copyOf)
		{
			Directory.CreateDirectory(Path.Combine(ServerDir, "Assemblies", systemId));
			File.Copy(Path.Combine(Dir, copyOf), Path.Combine(ServerDir, "Assemblies", systemId, name));
			File.SetLastWriteTime(Path.Combine(ServerDir, "Assemblies", systemId, name), DateTime.Now);
		}

		public static string WriteIni(string text)
		{
			File.WriteAllText(Path.Combine(Dir, "test.ini"), text);
			return Path.Combine(Dir, "test.ini");
		}

		public static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		public static object Call(object o, string name, params object[] args)
		{
			MethodInfo m = o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.First(x => x.Name == name && x.GetParameters().Length == args.Length);
			try
			{
				return m.Invoke(o, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		/// <summary>Waits, pumping this thread's messages as a form's thread would: a download started here goes on through them.</summary>
		public static bool WaitFor(Func<bool> condition, int seconds = 30)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				if (DateTime.Now > end) return false;
				Application.DoEvents();
				Thread.Sleep(50);
			}
			return true;
		}
	}

	/// <summary>
	/// Runs the program's form on a UI thread of its own, as Main does, and closes each message box it shows, keeping
	/// its text.
	/// </summary>
	public sealed class FormHost : IDisposable
	{
		public frmRAUpdateManager Form;
		public readonly List<string> Messages = new List<string>();
		readonly Thread thread;

		public FormHost(Action<frmRAUpdateManager> setup = null)
		{
			ManualResetEvent shown = new ManualResetEvent(false);
			thread = new Thread(() =>
			{
				Form = new frmRAUpdateManager();
				if (setup != null) setup(Form);
				System.Windows.Forms.Timer boxes = new System.Windows.Forms.Timer();
				boxes.Interval = 50;
				boxes.Tick += (s, e) => CloseMessageBoxes();
				boxes.Start();
				Form.Shown += (s, e) => shown.Set();
				Application.Run(Form);
				shown.Set();
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			shown.WaitOne(60000);
		}

		void CloseMessageBoxes()
		{
			foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
			{
				lock (Messages) Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
				box.Close();
			}
		}

		public bool Ended
		{
			get { return !thread.IsAlive; }
		}

		public int Tab
		{
			get { return Do(f => ((Infragistics.Win.UltraWinTabControl.UltraTabControl)TestProgram.Field(f, "uTab")).SelectedTab.Index); }
		}

		public bool Said(string message)
		{
			return TestProgram.WaitFor(() => { lock (Messages) return Messages.Contains(message); }, 20);
		}

		/// <summary>Runs work on the form's thread, as a click would.</summary>
		public T Do<T>(Func<frmRAUpdateManager, T> work)
		{
			return (T)Form.Invoke(new Func<T>(() => work(Form)));
		}

		public void Do(Action<frmRAUpdateManager> work)
		{
			Form.Invoke(new MethodInvoker(() => work(Form)));
		}

		public void Click(string button)
		{
			Do(f => TestProgram.Call(f, button + "_Click", null, EventArgs.Empty));
		}

		public void Dispose()
		{
			if (!Ended) Form.BeginInvoke(new MethodInvoker(() => Form.Close()));
			thread.Join(10000);
		}
	}
}
