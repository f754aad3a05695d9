// Tests of the jobs after the start check: self-update, applying downloaded files, View Version, Cancel, Select All,
// and the rules of the downloads and the log.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using SelfUpdater.Logfile;
using Xunit;
using static SelfUpdater.Tests.TestProgram;

namespace SelfUpdater.Tests
{
	public class SelfUpdateTests
	{
		[Fact]
		public void AHigherUpdaterOnTheServerIsDownloadedIntoPatchTempAndThePatcherStarted()
		{
			// Every test starts with this call and skips its body when the call returns true.
			if (RunInProgramFolder(this)) return;
			ServerHolds("UPMGR", "SelfUpdater.dll", "xunit.core.dll");
			using (FormHost host = new FormHost())
			{
				// The form is expected to end by itself here, without any clicks: finding a higher
				// updater on the server ends the run.
				Assert.True(WaitFor(() => host.Ended));
				Assert.Equal(File.ReadAllBytes(Path.Combine(ServerDir, "Assemblies", "UPMGR", "SelfUpdater.dll")), File.ReadAllBytes(Path.Combine(Dir, "PATCH_TEMP", "SelfUpdater.dll")));
				// A download is written under a .jdw name and renamed when it is done, so a
				// leftover .jdw would mean the transfer never finished.
				Assert.False(File.Exists(Path.Combine(Dir, "PATCH_TEMP", "SelfUpdater.dll.jdw")));
				Assert.Equal("SelfUpdater.dll", ((UltraGrid)Field(host.Form, "ugListing")).Rows.Single().Cells["dllname"].Value);
				Assert.Equal("Downloaded", ((UltraGrid)Field(host.Form, "ugGrid")).Rows.Single().Cells["Status"].Value);
				// This is polled because patcher.log is written by the started patcher, which may
				// come after the form has ended.
				Assert.True(WaitFor(() => File.Exists(Path.Combine(Dir, "patcher.log"))));
				Assert.Contains("RA_Patch.exe started", File.ReadAllText(Path.Combine(Dir, "patcher.log")));
			}
		}

		[Fact]
		public void ApplyingWithoutRetrievingBacksUpTheOldFileAndMovesTheDownloadedOneIntoTheSystemFolder()
		{
			if (RunInProgramFolder(this)) return;
			// The system folder holds "old" and PATCH_TEMP holds "new", so the asserts after the
			// form closes show which copy ended up where.
			string system = Directory.CreateDirectory(Path.Combine(Dir, "system")).FullName;
			File.WriteAllText(Path.Combine(system, "Tool.exe"), "old");
			Directory.CreateDirectory(Path.Combine(Dir, "PATCH_TEMP"));
			File.WriteAllText(Path.Combine(Dir, "PATCH_TEMP", "Tool.exe"), "new");
			ServerHolds("RASYS", "Tool.exe", "RA_Patch.exe");
			// InitializedDLL.dll goes beside the program, over the copy there.
			File.Copy(Path.Combine(Dir, "Infragistics.Stub.dll"), Path.Combine(Dir, "InitializedDLL.dll"));
			File.WriteAllText(Path.Combine(Dir, "PATCH_TEMP", "InitializedDLL.dll"), "new dll");
			// InitializedDLL.dll is a second server entry for the same system, used to check that
			// it lands beside the program rather than in the system folder.
			ServerHolds("RASYS", "InitializedDLL.dll", "xunit.core.dll");
			string ini = WriteIni("[GENERAL]\nAC=AC001\n[SYSTEM]\nName=RA System\nID=RASYS\nSystemDirectory=" + system + "\n");
			using (FormHost host = new FormHost(f => f.CDINI_Path = ini))
			{
				Assert.True(host.Said("No update RA Update Manager."));
				// The row is selected through the grid's inner DataGridView (Controls[0]), on tab
				// 4, the system list.
				host.Do(f =>
				{
					((UltraTabControl)Field(f, "uTab")).Tabs[4].Selected = true;
					((DataGridView)((UltraGrid)Field(f, "ugSystem")).Controls[0]).Rows[0].Selected = true;
				});
				// First Next takes the selected system, the second chooses System Update, and the
				// third runs it.
				host.Click("btnNext");
				host.Do(f => ((RadioButton)Field(f, "rdSystemUpdate")).Checked = true);
				host.Click("btnNext");
				// With Retrieve unticked, nothing is downloaded and the files already in
				// PATCH_TEMP are applied as they are.
				host.Do(f => ((CheckBox)Field(f, "chkRetrieve")).Checked = false);
				host.Click("btnNext");
				Assert.True(WaitFor(() => host.Ended));
			}
			Assert.Equal("new", File.ReadAllText(Path.Combine(system, "Tool.exe")));
			// The replaced file is kept under BACKUP beside the program before the new one takes
			// its place.
			Assert.Equal("old", File.ReadAllText(Path.Combine(Dir, "BACKUP", "Tool.exe")));
			Assert.Equal("new dll", File.ReadAllText(Path.Combine(Dir, "InitializedDLL.dll")));
			// RASYS.xml, named after the system ID, records the applied components once the move
			// succeeds.
			Assert.Contains("<dllname>Tool.exe</dllname>", File.ReadAllText(Path.Combine(Dir, "RASYS.xml")));
		}

		[Fact]
		public void ApplyingStopsBeforeRecordingVersionsWhenAFileCannotBeMoved()
		{
			if (RunInProgramFolder(this)) return;
			string system = Directory.CreateDirectory(Path.Combine(Dir, "system")).FullName;
			// A directory named Tool.exe sits where the file must go, so moving the downloaded
			// Tool.exe there fails with an IOException.
			Directory.CreateDirectory(Path.Combine(system, "Tool.exe"));
			Directory.CreateDirectory(Path.Combine(Dir, "PATCH_TEMP"));
			File.WriteAllText(Path.Combine(Dir, "PATCH_TEMP", "Tool.exe"), "new");
			File.Copy(Path.Combine(Dir, "assemblies.xml"), Path.Combine(Dir, "RASYS.xml"));
			frmRAUpdateManager f = new frmRAUpdateManager();
			f.CDINI_Path = WriteIni("[SYSTEM]\nName=RA System\nID=RASYS\nSystemDirectory=" + system + "\n");
			// SystemID is private and is normally set by the system choice on tab 4, so reflection
			// sets it here without going through the form.
			typeof(frmRAUpdateManager).GetField("SystemID", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(f, "RASYS");
			Call(f, "BindGridData", SystemUpdateTests.Merged(new object[] { "Tool.exe", "9.0.0.0" }), "SYSTEMUPDATE", true);
			Assert.ThrowsAny<IOException>(() => Call(f, "UpdateNewDll"));
			// Versions are written only after every file has moved, so the failed move leaves the
			// record untouched.
			Assert.DoesNotContain("Tool.exe", File.ReadAllText(Path.Combine(Dir, "RASYS.xml")));
		}

		[Fact]
		public void ViewVersionListsTheRecordedComponents()
		{
			if (RunInProgramFolder(this)) return;
			Directory.CreateDirectory(Path.Combine(Dir, "UPMGR"));
			// Placing a file in the UPMGR folder is part of this setup; the grid is still expected
			// to hold exactly one row.
			File.Copy(Path.Combine(Dir, "RA_Patch.exe"), Path.Combine(Dir, "UPMGR", "RA_Patch.exe"));
			using (FormHost host = new FormHost())
			{
				Assert.True(host.Said("No update RA Update Manager."));
				host.Do(f => ((RadioButton)Field(f, "rdViewVersion")).Checked = true);
				host.Click("btnNext");
				// View Version goes straight to tab 2, where ugGrid lists the recorded components.
				Assert.Equal(2, host.Tab);
				UltraGridRow row = host.Do(f => ((UltraGrid)Field(f, "ugGrid")).Rows.Single());
				// The cells are read as displayed text, so the numbers are compared as strings.
				Assert.Equal(new[] { "UPMGR", "SelfUpdater.dll", "1", "0" }, new[] { "systemid", "dllname", "major", "revision" }.Select(c => row.Cells[c].Text).ToArray());
			}
		}

		[Fact]
		public void CancelDeletesTheDownloadedXmlFilesAndExits()
		{
			if (RunInProgramFolder(this)) return;
			using (FormHost host = new FormHost())
			{
				Assert.True(host.Said("No update RA Update Manager."));
				Assert.NotEmpty(Directory.GetFiles(Path.Combine(Dir, "XML")));
				host.Click("btnCancel");
				Assert.True(WaitFor(() => host.Ended));
				Assert.Empty(Directory.GetFiles(Path.Combine(Dir, "XML")));
			}
		}

		[Fact]
		public void SelectAllTicksAndUnticksEveryRow()
		{
			if (RunInProgramFolder(this)) return;
			frmRAUpdateManager f = new frmRAUpdateManager();
			DataTable dt = SystemUpdateTests.Merged(new object[] { "A.dll", "1.0.0.0" }, new object[] { "B.dll", "1.0.0.0" });
			Call(f, "BindGridData", dt, "SYSTEMUPDATE", true);
			UltraGrid grid = (UltraGrid)Field(f, "ugGrid");
			CheckBox all = (CheckBox)Field(f, "chkAll");
			// One row is unticked first, so ticking All has to set it back to true and not just
			// leave existing ticks alone.
			grid.Rows[0].Cells["chkbox"].Value = false;
			all.Checked = true;
			Assert.All(grid.Rows, r => Assert.Equal(true, r.Cells["chkbox"].Value));
			// Unticking All clears every row, including the ones that were ticked one by one.
			all.Checked = false;
			Assert.All(grid.Rows, r => Assert.Equal(false, r.Cells["chkbox"].Value));
		}

		[Fact]
		public void ADoneDownloadLosesItsJdwNameAndAFailedOneLeavesItsMessage()
		{
			if (RunInProgramFolder(this)) return;
			Directory.CreateDirectory(Path.Combine(ServerDir, "XML"));
			File.WriteAllText(Path.Combine(ServerDir, "XML", "X.xml"), "<x />");
			frmRAUpdateManager f = new frmRAUpdateManager();
			Call(f, "StartXMLHttpDownload", "X.xml", "http://127.0.0.1:8091/XML");
			Assert.True(WaitFor(() => File.Exists(Path.Combine(Dir, "XML", "X.xml"))));
			Assert.False(File.Exists(Path.Combine(Dir, "XML", "X.xml.jdw")));
			// An empty GetErrorMessage means the download succeeded; it is read after the wait
			// because the download runs in the background.
			Assert.Equal("", f.GetErrorMessage);

			Call(f, "StartXMLHttpDownload", "Missing.xml", "http://127.0.0.1:8091/XML");
			// The server answers 404 for a missing file, and the download passes that code on in
			// its error message.
			Assert.True(WaitFor(() => f.GetErrorMessage.Contains("404")));
		}

		[Fact]
		public void ADownloadResumesFromItsRange()
		{
			if (RunInProgramFolder(this)) return;
			string file = Path.Combine(Directory.CreateDirectory(Path.Combine(Dir, "TEMP")).FullName, "R.txt.jdw");
			// The partial file already holds "hello " (6 bytes) under its .jdw name, so the
			// download must continue from byte 6.
			File.WriteAllText(file, "hello ");
			bool done = false;
			HttpDownAsyn http = new HttpDownAsyn();
			http.OnHttpDone += (s, e) => done = true;
			http.URL = "http://127.0.0.1:8092/R.txt";
			http.DownloadPath = Path.Combine(Dir, "TEMP");
			// A server on 127.0.0.1:8092 that answers the one request with the rest of the file.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 8092);
			listener.Start();
			Task<string> request = Task.Run(() =>
			{
				using (TcpClient client = listener.AcceptTcpClient())
				{
					byte[] buffer = new byte[4096];
					string text = Encoding.ASCII.GetString(buffer, 0, client.GetStream().Read(buffer, 0, buffer.Length));
					// The reply covers bytes 6 to 10 of 11: "world" is 5 bytes, and 6 + 5 = 11,
					// matching "hello world".
					byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 206 Partial Content\r\nContent-Range: bytes 6-10/11\r\nContent-Length: 5\r\nConnection: close\r\n\r\nworld");
					client.GetStream().Write(answer, 0, answer.Length);
					// The listener stops after its one answer, so any retry or second request
					// would fail instead of being served.
					listener.Stop();
					return text;
				}
			});
			http.SetRange(6, 0);
			http.StartDownload();
			Assert.True(WaitFor(() => done));
			Assert.Contains("Range: bytes=6-", request.Result);
			// The new bytes are appended to the existing .jdw file, and the file keeps that name,
			// because the path read back is the .jdw one.
			Assert.Equal("hello world", File.ReadAllText(file));
		}

		[Fact]
		public void LogFileNamesItsFileByDateAndWritesALineACall()
		{
			if (RunInProgramFolder(this)) return;
			Directory.CreateDirectory(Path.Combine(Dir, "Log"));
			LogFile log = new LogFile();
			log.LogFilename = Dir + "\\Log\\Event.log";
			Assert.True(log.OpenLogFile());
			Assert.True(log.WriteToLog("first"));
			Assert.True(log.WriteToLog("second"));
			string path = Path.Combine(Dir, "Log", "Event_" + DateTime.Today.ToShortDateString().Replace("/", "") + ".log");
			// Each line is in the file at once, as the program never closes its log.
			using (StreamReader open = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				Assert.Contains(",second", open.ReadToEnd());
			// Closing must not add or lose lines: the file holds exactly two newline characters,
			// one for each WriteToLog call.
			Assert.True(log.CloseLogFile());
			string text = File.ReadAllText(path);
			Assert.Equal(2, text.Count(c => c == '\n'));
			// Each message follows a comma on its line, so the checks look for ",first" and
			// ",second" rather than the bare words.
			Assert.Contains(",first", text);
			Assert.Contains(",second", text);
		}
	}
}
