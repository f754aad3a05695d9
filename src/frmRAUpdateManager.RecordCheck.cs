/*
 * Checks a system's DLL list against a server copy and shows which DLLs are newer on the server.
 * CheckRecord makes sure a local SystemID.xml exists, loads it into dsAnn, starts an HTTP download
 * of ASSEMBLIES.xml and blocks on the modal fpbar dialog while the download events report progress
 * and rename the finished file. It then reads the server list into dsCheckRecord.
 * BindDsDataListing copies server dates and version parts onto the local rows by dllname, and
 * BindGridDataListing builds a fresh table for ugListing from the rows that pass the date filter.
 * A timer repeats the whole check.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using SelfUpdater.DBHelper;
using SelfUpdater.Ini;

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using SelfUpdater.Logfile;

namespace SelfUpdater
{
	/// <summary>
	/// Summary description for frmRAUpdateManager.
	/// </summary>
	public partial class frmRAUpdateManager : System.Windows.Forms.Form
	{
		/// <summary>
		/// One log writer shared by every instance of the form; InsertActivityLog writes to it when
		/// the database log call throws.
		/// </summary>
		static LogFile CLog = new LogFile();
		/// <summary>
		/// Holds a list of URLs and a destination folder, both set once in the constructor.
		/// </summary>
		private class DownloadInstructions
		{
			private string[] urls;
			private string destination;

			public DownloadInstructions(string[] urls, string destination)
			{
				this.urls = urls;
				this.destination = destination;
			}
			public string[] URLs
			{
				// Returns a copy of the array, so a caller that changes its slots leaves the
				// stored list as it was.
				get { return (string[])urls.Clone(); }
			}
			public string Destination
			{
				get { return destination; }
			}
		}

		private delegate void EnableControlDelegate(bool bEnable);
		private delegate void ShowChkbox(bool bVisible);

		public delegate void HttpFileDownloadedDelegate(string Filename);
		public delegate void UpdateFile();
		public delegate void WaitProcessDelegate();

		/// <summary>
		/// Runs when an async download finishes. For each returned table it looks for a checked
		/// ugGrid row that names the table, writes the table with its schema to downCodeDir as
		/// tablename.xml, and marks that row Downloaded or Download Failed with the shared error
		/// text. The DataSet is copied first, so the work uses a snapshot rather than the object in
		/// the callback state. BindCode gets every table, written or not. An exception here is
		/// stored in the callback object's ErrMsg and is not shown.
		/// </summary>
		private void OnCallBackDownload(IAsyncResult ar)
		{
			
			try
			{
			
			string allErrMsg = ((CallbackObj)ar.AsyncState).ErrMsg;
			DataSet ds = ((CallbackObj)ar.AsyncState).ds.Copy();

			foreach (DataTable dt in ds.Tables)
			{
				string tb = dt.TableName.Trim();
				foreach (UltraGridRow row in ugGrid.Rows)
				{
					if (row.Cells["chkbox"].Value.Equals(true)
						&& row.Cells["tablename"].Value.ToString().Trim().Equals(tb))
					{
						ds.Tables[tb].WriteXml(downCodeDir + tb + ".xml", XmlWriteMode.WriteSchema);

						if (allErrMsg == "")
							row.Cells["Status"].Value = "Downloaded";
						else
							row.Cells["Status"].Value = "Download Failed! " + allErrMsg;
						// Stops at the first matching row, so each table is written and marked at
						// most once.
						break;
					}
				}
			}

			BindCode(ds);

			}
			catch (Exception err)
			{
				((CallbackObj)ar.AsyncState).ErrMsg = err.Message;
			}
			finally
			{
			}
		}

		/// <summary>
		/// Returns false if any step fails, and each failure is shown in a message box, so the
		/// caller only needs the flag.
		/// </summary>
		public bool CheckRecord()
		{
			bool lResult = true;
			try 
			{
				// On the first run for a system, its XML is seeded from assemblies.xml next to the
				// executable.
				if (!File.Exists(System.Windows.Forms.Application.StartupPath + "\\" + SystemID + ".xml"))
				{
					File.Copy(System.Windows.Forms.Application.StartupPath + "\\assemblies.xml",System.Windows.Forms.Application.StartupPath + "\\" + SystemID + ".xml");
				}
				// Reset drops the tables and schema, so a repeated check from the timer starts
				// from the file and not from the columns merged in by the last run;
				// EnforceConstraints off lets rows load that break the schema's constraints.
				dsAnn.Reset();
				dsAnn.EnforceConstraints = false;
				dsAnn.ReadXml(SystemID+".xml",XmlReadMode.ReadSchema);
				// Adds a lower-case systemid column if needed; the later Contains("SystemID")
				// checks match it, because DataTable column lookups fall back to ignoring case.
				if (!dsAnn.Tables["SYSTEMDLL"].Columns.Contains("systemid"))
					dsAnn.Tables["SYSTEMDLL"].Columns.Add("systemid",typeof(string));
				// A false return stops the check and shows the error text that the call put into
				// errMsg.
				if (!cs.OpenXMLAssemblies(SystemID, ref errMsg, dsCheckRecord))
				{
					MessageBox.Show(errMsg,sApplicationName,MessageBoxButtons.OK,MessageBoxIcon.Error);
					lResult = false;
					return lResult;
				}
				string filename = "ASSEMBLIES.xml";
				StartXMLHttpDownload(filename,URLXML);
				
				// ShowDialog holds this method until the dialog is closed, so the downloaded file
				// is read only after that.
				fpbar.ShowDialog();

				// FileShare.ReadWrite lets the file open even while another handle still has it
				// open for writing.
				FileStream fs = new FileStream("XML\\"+filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				try { dsCheckRecord.ReadXml(fs); } finally { fs.Close(); }
				BindDsDataListing(dsCheckRecord);
			}
			catch (Exception err)
			{
				MessageBox.Show(err.Message,sApplicationName,MessageBoxButtons.OK,MessageBoxIcon.Error);
				lResult = false;
			}
			finally
			{
				
			}
			return lResult;
		}
		
		/// <summary>
		/// Merges the server rows from ds into dsAnn's SYSTEMDLL by trimmed dllname, then rebuilds
		/// ugListing. Missing target columns are added first, so the assignments cannot fail on
		/// schema. With no dsAnn tables, or no SYSTEMDLL in ds, it returns without touching the
		/// grid or IsComplete.
		/// </summary>
		private void BindDsDataListing(DataSet ds)
		{ 
			try 
			{
				if (dsAnn.Tables.Count==0) return;
				if (!ds.Tables.Contains("SYSTEMDLL")) return;
				if (!dsAnn.Tables["SYSTEMDLL"].Columns.Contains("ServerLastUpdate")) 
					dsAnn.Tables["SYSTEMDLL"].Columns.Add("ServerLastUpdate",typeof(DateTime));
				if (!dsAnn.Tables["SYSTEMDLL"].Columns.Contains("Path")) 
					dsAnn.Tables["SYSTEMDLL"].Columns.Add("Path",typeof(string));
				if (!dsAnn.Tables["SYSTEMDLL"].Columns.Contains("SystemID")) 
					dsAnn.Tables["SYSTEMDLL"].Columns.Add("SystemID",typeof(string));
				if (!dsAnn.Tables["SYSTEMDLL"].Columns.Contains("major"))
					dsAnn.Tables["SYSTEMDLL"].Columns.Add("major",typeof(string));
				if (!dsAnn.Tables["SYSTEMDLL"].Columns.Contains("minor"))
					dsAnn.Tables["SYSTEMDLL"].Columns.Add("minor",typeof(string));
				if (!dsAnn.Tables["SYSTEMDLL"].Columns.Contains("build"))
					dsAnn.Tables["SYSTEMDLL"].Columns.Add("build",typeof(string));
				if (!dsAnn.Tables["SYSTEMDLL"].Columns.Contains("revision"))
					dsAnn.Tables["SYSTEMDLL"].Columns.Add("revision",typeof(string));
				// Every server row is checked for every local row, so if the server lists a
				// dllname twice, the later row's values win. Local rows with no match keep a null
				// ServerLastUpdate, which the grid filter then skips.
				foreach(DataRow dr in dsAnn.Tables["SYSTEMDLL"].Rows)
				{
					foreach (DataRow d in ds.Tables["SYSTEMDLL"].Rows)
					{
						if (dr["dllname"].ToString().Trim() != d["dllname"].ToString().Trim()) continue;
						dr["ServerLastUpdate"] = d["datemodify"];
						dr["SystemID"] = d["SystemID"];
						dr["major"] = d["major"];
						dr["minor"] = d["minor"];
						dr["build"] = d["build"];
						dr["revision"] = d["revision"];
					}
				}
				// IsComplete is set only when the merge and the binding both finish without an
				// exception.
				BindGridDataListing(dsAnn.Tables["SYSTEMDLL"],"SYSTEMUPDATE",true);
				IsComplete = true;
			} 
			catch (Exception err) 
			{
				MessageBox.Show(err.Message + err.StackTrace + err.Source.ToString(),sApplicationName,MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			finally 
			{}
		}
		
		/// <summary>
		/// Same merge as BindDsDataListing, but on dsSys. It copies only the date and SystemID,
		/// and the result goes to ugSystem.
		/// </summary>
		private void BindDsDataSystem(DataSet ds)
		{ 
			try 
			{
				if (dsSys.Tables.Count==0) return;
				if (!ds.Tables.Contains("SYSTEMDLL")) return;
				if (!dsSys.Tables["SYSTEMDLL"].Columns.Contains("ServerLastUpdate")) 
					dsSys.Tables["SYSTEMDLL"].Columns.Add("ServerLastUpdate",typeof(DateTime));
				if (!dsSys.Tables["SYSTEMDLL"].Columns.Contains("Path")) 
					dsSys.Tables["SYSTEMDLL"].Columns.Add("Path",typeof(string));
				if (!dsSys.Tables["SYSTEMDLL"].Columns.Contains("SystemID")) 
					dsSys.Tables["SYSTEMDLL"].Columns.Add("SystemID",typeof(string));
				
				// Only ServerLastUpdate and SystemID are filled here. BindGridDataSystem reads
				// major through revision, and in local mode also dllversion and dlldate, so dsSys
				// must already have those columns.
				foreach(DataRow dr in dsSys.Tables["SYSTEMDLL"].Rows)
				{
					foreach (DataRow d in ds.Tables["SYSTEMDLL"].Rows)
					{
						if (dr["dllname"].ToString().Trim() != d["dllname"].ToString().Trim()) continue;
						dr["ServerLastUpdate"] = d["datemodify"];
						dr["SystemID"] = d["SystemID"];
					}
				}
				
				BindGridDataSystem(dsSys.Tables["SYSTEMDLL"],"SYSTEMUPDATE",true);
				IsComplete = true; 
			} 
			catch (Exception err) 
			{
				MessageBox.Show(err.Message + err.StackTrace + err.Source.ToString(),sApplicationName,MessageBoxButtons.OK,MessageBoxIcon.Error); 
			}
			finally 
			{}
		}
		
		/// <summary>
		/// Builds a new GRIDTB table with DtGridListing's columns and fills it from dt. Only the
		/// SYSTEMUPDATE module adds rows, so any other module binds an empty table to ugListing.
		/// </summary>
		private void BindGridDataListing(DataTable dt, string sModule, bool lWeb)
		{
			DataTable dtG = new DataTable("GRIDTB");
			DtGridListing(sModule,lWeb,ref dtG);
			foreach(DataRow dr in dt.Rows)
			{	
				if (sModule.Equals("SYSTEMUPDATE"))
				{
					if (lWeb)
					{
						// A null ServerLastUpdate, left when no server row matched in the merge,
						// turns into an empty string, so the row is left out.
						if (dr["ServerLastUpdate"].ToString().Equals("")) continue;
						// Without force, a row is listed only when the server date is strictly
						// later: a server date two days after datemodify is listed, an equal date
						// is not.
						if (!bForceUpdate)
						{
							if (Convert.ToDateTime(dr["ServerLastUpdate"]) > Convert.ToDateTime(dr["datemodify"]))
							{
								DataRow drN = dtG.NewRow();
								drN["systemid"] = dr["systemid"];
								drN["dllname"] = dr["dllname"];
								drN["major"] = dr["major"];
								drN["minor"] = dr["minor"];
								drN["build"] = dr["build"];
								drN["revision"] = dr["revision"];
								drN["datemodify"] = dr["datemodify"];
								drN["ServerLastUpdate"] = dr["ServerLastUpdate"];
								dtG.Rows.Add(drN);
							}
						}
						else 
						{
							// Force mode lists every row that has a server date, whichever date is
							// newer.
							DataRow drN = dtG.NewRow();
							drN["systemid"] = dr["systemid"];
							drN["dllname"] = dr["dllname"];
							drN["major"] = dr["major"];
							drN["minor"] = dr["minor"];
							drN["build"] = dr["build"];
							drN["revision"] = dr["revision"];
							drN["datemodify"] = dr["datemodify"];
							drN["ServerLastUpdate"] = dr["ServerLastUpdate"];
							dtG.Rows.Add(drN);
						}
					}
					else 
					{
						// Local mode copies the file version and date instead, so dt must have
						// dllversion and dlldate columns.
						DataRow drN = dtG.NewRow();
						drN["systemid"] = dr["systemid"];
						drN["dllname"] = dr["dllname"];
						drN["major"] = dr["major"];
						drN["minor"] = dr["minor"];
						drN["build"] = dr["build"];
						drN["revision"] = dr["revision"];
						drN["dllversion"] = dr["dllversion"];
						drN["dlldate"] = dr["dlldate"];
						dtG.Rows.Add(drN);
					}
				}
			}
			ugListing.DataSource = dtG;
			ugListing.DataBind();
		}
		
		/// <summary>
		/// Like BindGridDataListing for ugSystem, but with no force-update path, so the date filter
		/// always applies.
		/// </summary>
		private void BindGridDataSystem(DataTable dt, string sModule, bool lWeb)
		{
			DataTable dtG = new DataTable("GRIDTB");
			DtGridListing(sModule,lWeb,ref dtG);
			foreach(DataRow dr in dt.Rows)
			{	
				
				if (sModule.Equals("SYSTEMUPDATE"))
				{
					if (lWeb)
					{
						if (dr["ServerLastUpdate"].ToString().Equals("")) continue;
						
						if (Convert.ToDateTime(dr["ServerLastUpdate"]) > Convert.ToDateTime(dr["datemodify"]))
						{
							DataRow drN = dtG.NewRow();
							drN["systemid"] = dr["systemid"];
							drN["dllname"] = dr["dllname"];
							drN["major"] = dr["major"];
							drN["minor"] = dr["minor"];
							drN["build"] = dr["build"];
							drN["revision"] = dr["revision"];
							drN["datemodify"] = dr["datemodify"];
							drN["ServerLastUpdate"] = dr["ServerLastUpdate"];
							dtG.Rows.Add(drN);
						}
					}
					else 
					{
						DataRow drN = dtG.NewRow();
						drN["systemid"] = dr["systemid"];
						drN["dllname"] = dr["dllname"];
						drN["major"] = dr["major"];
						drN["minor"] = dr["minor"];
						drN["build"] = dr["build"];
						drN["revision"] = dr["revision"];
						drN["dllversion"] = dr["dllversion"];
						drN["dlldate"] = dr["dlldate"];
						dtG.Rows.Add(drN);
					}
				}
			}
			ugSystem.DataSource = dtG;
			ugSystem.DataBind();
		}
		
		/// <summary>
		/// Adds the columns for a module and mode to dtG; an unknown module adds none. The lmajor
		/// through lrevision columns are added, but the bind methods above never set them.
		/// </summary>
		private void DtGridListing(string sModule,bool lWeb, ref DataTable dtG)
		{
			switch (sModule)
			{
				// The two CODEUPDATE layouts differ only in their fifth column: ServerLastUpdate
				// for the web, FileDateTime locally.
				case "CODEUPDATE":
					if (lWeb) 
					{
						dtG.Columns.Add("systemid",typeof(string));
						dtG.Columns.Add("tablename",typeof(string));
						dtG.Columns.Add("tabledesc",typeof(string));
						dtG.Columns.Add("last_update",typeof(DateTime));
						dtG.Columns.Add("ServerLastUpdate",typeof(DateTime));
						dtG.Columns.Add("Status",typeof(string));
					}
					else
					{
						dtG.Columns.Add("systemid",typeof(string));
						dtG.Columns.Add("tablename",typeof(string));
						dtG.Columns.Add("tabledesc",typeof(string));
						dtG.Columns.Add("last_update",typeof(DateTime));
						dtG.Columns.Add("FileDateTime",typeof(DateTime));
						dtG.Columns.Add("Status",typeof(string));
					}
					break;
				case "SYSTEMUPDATE":
					if (lWeb) 
					{
						dtG.Columns.Add("systemid",typeof(string));
						dtG.Columns.Add("dllname",typeof(string));
						dtG.Columns.Add("lmajor",typeof(string));
						dtG.Columns.Add("lminor",typeof(string));
						dtG.Columns.Add("lbuild",typeof(string));
						dtG.Columns.Add("lrevision",typeof(string));
						dtG.Columns.Add("major",typeof(string));
						dtG.Columns.Add("minor",typeof(string));
						dtG.Columns.Add("build",typeof(string));
						dtG.Columns.Add("revision",typeof(string));
						dtG.Columns.Add("datemodify",typeof(DateTime));
						dtG.Columns.Add("ServerLastUpdate",typeof(DateTime));
					}
					else
					{
						dtG.Columns.Add("systemid",typeof(string));
						dtG.Columns.Add("dllname",typeof(string));
						dtG.Columns.Add("lmajor",typeof(string));
						dtG.Columns.Add("lminor",typeof(string));
						dtG.Columns.Add("lbuild",typeof(string));
						dtG.Columns.Add("lrevision",typeof(string));
						dtG.Columns.Add("major",typeof(string));
						dtG.Columns.Add("minor",typeof(string));
						dtG.Columns.Add("build",typeof(string));
						dtG.Columns.Add("revision",typeof(string));
						dtG.Columns.Add("dllversion",typeof(string));
						dtG.Columns.Add("dlldate",typeof(DateTime));
					}
					break;
			}
		}

		private void check_timer_Tick(object sender, System.EventArgs e)
		{
			// Each tick runs the whole check again, including the modal progress dialog and any
			// error boxes; the timer waits while it runs, so a tick cannot start a second check.
			check_timer.Stop();
			CheckRecord();
			check_timer.Start();
		}

		/// <summary>
		/// Restores the form from the tray icon: it is un-minimised, shown and given focus.
		/// </summary>
		private void notifyIcon2_MouseDoubleClick_1(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			WindowState = FormWindowState.Normal;
			Show();
			Focus();
		}

		/// <summary>
		/// Clicking the desktop alert's link restores and shows the form, but does not give it
		/// focus.
		/// </summary>
		private void ultraDesktopAlert1_DesktopAlertLinkClicked(object sender, Infragistics.Win.Misc.DesktopAlertLinkClickedEventArgs e)
		{
			WindowState = FormWindowState.Normal;
			Show();
		}

		/// <summary>
		/// Lays out ugListing as three header groups, with the DLL name under the alert caption and
		/// the local and host dates side by side.
		/// </summary>
		private void ugListing_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			ugListing.DisplayLayout.AutoFitColumns = true;
			ugListing.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.None;
			ugListing.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.None;
			ugListing.DisplayLayout.Override.RowAlternateAppearance.BackColor = Color.WhiteSmoke;
			ugListing.DisplayLayout.Appearance.BackColor = Color.White;
			ugListing.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
			ugListing.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
			ugListing.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.None;
			ugListing.DisplayLayout.Override.BorderStyleRowSelector = Infragistics.Win.UIElementBorderStyle.None;
			ugListing.DisplayLayout.Override.RowSizing = RowSizing.Free;
			ugListing.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;

			UltraGridBand band = e.Layout.Bands[0];
			band.Groups.Clear();
			band.Groups.Add("SystemID");
			band.Groups.Add("Tablename");
			band.Groups.Add("LastUpdate");
			band.Groups["SystemID"].Header.Caption = "";
			band.Groups["Tablename"].Header.Caption = " NEW NOTIFICATION ALERT";
			band.Groups["LastUpdate"].Header.Caption = "";
			
			// These keys match the web-mode SYSTEMUPDATE columns from DtGridListing. The local-mode
			// table has no datemodify or ServerLastUpdate column.
			band.Groups["SystemID"].Columns.Add(band.Columns["systemID"]);
			band.Groups["Tablename"].Columns.Add(band.Columns["dllname"]);
			band.Groups["LastUpdate"].Columns.Add(band.Columns["datemodify"]);
			band.Groups["LastUpdate"].Columns.Add(band.Columns["ServerLastUpdate"]);

			e.Layout.Bands[0].Columns["SystemID"].Header.Caption = "SystemID"; 
			e.Layout.Bands[0].Columns["dllname"].Header.Caption = "Dll Name"; 
			e.Layout.Bands[0].Columns["datemodify"].Header.Caption = "Local"; 
			e.Layout.Bands[0].Columns["ServerLastUpdate"].Header.Caption = "Host"; 
		
			
			e.Layout.Bands[0].Columns["dllname"].Width = 160; 
			e.Layout.Bands[0].Columns["datemodify"].Width = 100; 
			// Both dates show as day, abbreviated month name and four-digit year, centred and
			// read-only.
			e.Layout.Bands[0].Columns["datemodify"].Format = "dd/MMM/yyyy";
			e.Layout.Bands[0].Columns["datemodify"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit; 
			ugListing.DisplayLayout.Bands[0].Columns["datemodify"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
			
			e.Layout.Bands[0].Columns["ServerLastUpdate"].Width = 100; 
			e.Layout.Bands[0].Columns["ServerLastUpdate"].Format = "dd/MMM/yyyy";
			e.Layout.Bands[0].Columns["ServerLastUpdate"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit; 
			ugListing.DisplayLayout.Bands[0].Columns["ServerLastUpdate"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
		}

		/// <summary>
		/// Starts one asynchronous download of downloadUrl/filename into downDir's XML folder. A
		/// new downloader replaces http each time, and the byte counters are reset so progress
		/// starts at zero for this file. All later work happens in the four event handlers.
		/// </summary>
		private void StartXMLHttpDownload(string filename, string downloadUrl)
		{
			http = new HttpDownAsyn();
			http.URL = downloadUrl + "/" + filename;
			http.OnHttpError += new CommonDelegate(OnXMLHttpError);
			http.OnHttpDone += new CommonDelegate(OnXMLHttpDone);
			http.OnReceiveData += new CommonDelegate(OnReciveXMLHttpData);
			http.OnReceiveHttpResponse +=new CommonDelegate(OnReceiveXMLHttpResponse);
			// The folder must exist before the downloader writes its temporary file there.
			if (!Directory.Exists(downDir + "XML")) 
				Directory.CreateDirectory(downDir + "XML");
			http.DownloadPath = downDir + "XML\\";
			nTotal = 0;
			nContentLen = 0;
			FireOnHttpFileStartDownloadEvent(filename);
			http.StartDownload();
		}

		/// <summary>
		/// Turns the running byte count into a percentage of the length from the response. For
		/// example, 999 bytes of 2000 gives 49.95, which rounds to 50; any count past the stated
		/// length is capped at 100.
		/// </summary>
		internal void OnReciveXMLHttpData(Object sender, HttpEventArgs e)
		{
			nTotal += e.ByteRecv;			
			double range = ((double)nTotal/(double)nContentLen)*100;
			int percent = Convert.ToInt32(range);
			if (percent > 100) percent = 100;
			FireOnHttpReceiveFileEvent(percent);
		}

		/// <summary>
		/// The downloader writes to filename.jdw. When it finishes, any old copy of the target is
		/// deleted and the temporary file is renamed over it. A failure in that step is only kept
		/// in _errormsg: the downloaded event, the counter increment and the next download still
		/// run.
		/// </summary>
		public virtual void OnXMLHttpDone(Object sender, HttpEventArgs e)
		{
			try 
			{
				if (System.IO.File.Exists(downDir + "XML\\" + http.FileName)) 
					System.IO.File.Delete(downDir + "XML\\" + http.FileName);
				
				System.IO.File.Move(downDir + "XML\\" + http.FileName + ".jdw", downDir + "XML\\" + http.FileName);
			}
			catch (Exception ex)
			{
				_errormsg = ex.Message;
			}
			// http.FileName is read here, before CloseXMLHttp sets http to null.
			FireOnHttpFileDownloadedEvent(http.FileName);
			CloseXMLHttp();
			nFileCount++;
			StartDownloadingFiles();
		}

		/// <summary>
		/// Reports the socket message, keeps it in _errormsg and closes the downloader; unlike the
		/// done handler, it does not call StartDownloadingFiles.
		/// </summary>
		internal void OnXMLHttpError(Object sender, HttpEventArgs e)
		{
			FireOnHttpErrorEvent(e.SockMsg);
			_errormsg = e.SockMsg;
			CloseXMLHttp();
		}
		
		/// <summary>
		/// Reports success whenever EndInvoke returns; the status value it fills is not checked.
		/// </summary>
		internal void OnEndDownloadingXMLFiles(IAsyncResult ar)
		{
			try
			{
				// This cast only succeeds for results from a delegate's BeginInvoke. A failed cast,
				// or the task's own exception rethrown by EndInvoke, is reported as an error status.
				System.Runtime.Remoting.Messaging.AsyncResult res =
					(System.Runtime.Remoting.Messaging.AsyncResult)ar;
				deleTask del = (deleTask)res.AsyncDelegate;
				bool status = false;
				del.EndInvoke(ref status, ar);
				FireOnWsProceesStatusEvent(true, "Process successfully completed.");
			}
			catch (Exception ex)
			{
				FireOnWsProceesStatusEvent(false, "Error in Process " + ex.Message);
			}
		}
		
		/// <summary>
		/// The percentage in OnReciveXMLHttpData is worked out against whatever length is stored
		/// here when the data arrives.
		/// </summary>
		internal void OnReceiveXMLHttpResponse(Object sender, HttpEventArgs e)
		{
			nContentLen = e.CurrentContentLen;
		}

		/// <summary>
		/// Stops the transfer, detaches the error and done handlers and clears http; a second call
		/// returns at once because of the null check.
		/// </summary>
		internal void CloseXMLHttp()
		{
			if (http == null) return;
			http.StopDownload();
			http.OnHttpError -= new CommonDelegate(OnXMLHttpError);
			http.OnHttpDone -= new CommonDelegate(OnXMLHttpDone);
			http = null;
		}

		/// <summary>
		/// Looks up NAME, SYSID, Based, Reg and WinSysNo by key in the bound table; only NAME stays
		/// visible, captioned Available System.
		/// </summary>
		private void ugSystem_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			ugSystem.DisplayLayout.AutoFitColumns = true;
			UltraGridBand band = e.Layout.Bands[0];

			e.Layout.Bands[0].Columns["NAME"].Header.Caption = "Available System";
			e.Layout.Bands[0].Columns["SYSID"].Hidden = true;
			e.Layout.Bands[0].Columns["Based"].Hidden =true;
			e.Layout.Bands[0].Columns["Reg"].Hidden = true;
			e.Layout.Bands[0].Columns["WinSysNo"].Hidden = true;
		}
		
		/// <summary>
		/// Writes an activity entry through cs.InsertLog. A false return is ignored; only a thrown
		/// exception is recorded, in the shared log file.
		/// </summary>
		private void InsertActivityLog(string sActivity)
		{
			try 
			{
				if (!cs.InsertLog(AgendCode, sActivity, ref errMsg))
				{
				}
			}
			catch (Exception e)
			{
				CLog.WriteToLog("Insert Activity Log Error : " + e.Message);
			}
		}
	}
}
