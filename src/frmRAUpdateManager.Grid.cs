/*
 * Fills the update form's grid ugGrid and acts on the rows the user checks there. Source rows come
 * either from the files in the system's folder (LoadGridDllTemp) or from the system XML matched
 * against a folder scan (LoadGridLocal). BindGridData copies only the rows that qualify into a new
 * table shaped by DtGrid and binds that table, unless the VIEWVERSION option shows the system XML
 * as it is. DownloadCode writes each checked table from dsCopy to downCodeDir as <tablename>.xml.
 * UpdateFromLocalXML later imports those same files through cLib, stamps last_update in
 * dsCodeUpdate and saves the system XML.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Configuration;
using System.Diagnostics;
using System.Web.Services.Protocols;
using System.Security.Cryptography;

using RAUpdateManager.CodeUpdateLib;

using Infragistics.Win.UltraWinGrid;
using System.Data.OleDb;

namespace SelfUpdater
{
	public partial class frmRAUpdateManager : System.Windows.Forms.Form
	{
		/// <summary>
		/// Lists every .dll and then every .exe in BaseDirectory\&lt;SystemID&gt;\ with its file
		/// version and creation time. It shows them through the local (lWeb false) SYSTEMUPDATE
		/// path of BindGridData, which copies each row without version filtering. Nothing is bound
		/// when that folder is missing.
		/// </summary>
		private void LoadGridDllTemp()
		{
			System.Data.DataTable dsT	= new DataTable();
			DataRow dr;

			// The folder created here is named from the SystemID app setting, while the listing
			// and the existence check below use the SystemID member; they refer to the same folder
			// only when both hold the same value.
			if (!Directory.Exists(System.AppDomain.CurrentDomain.BaseDirectory + System.Configuration.ConfigurationSettings.AppSettings["SystemID"]))
				Directory.CreateDirectory(System.AppDomain.CurrentDomain.BaseDirectory + System.Configuration.ConfigurationSettings.AppSettings["SystemID"]);
			DirectoryInfo di = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory + System.Configuration.ConfigurationSettings.AppSettings["SystemID"]+ "\\");

            DirectoryInfo tgt = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory + SystemID + "\\");
			dsT.Columns.Add("systemid",typeof(System.String));
			dsT.Columns.Add("dllname",typeof(System.String));
			dsT.Columns.Add("dllversion",typeof(System.String));
			// These column names are the ones BindGridData reads for SYSTEMUPDATE rows when lWeb
			// is false.
			dsT.Columns.Add("dlldate",typeof(System.DateTime));

			if (!Directory.Exists(System.AppDomain.CurrentDomain.BaseDirectory + SystemID + "\\"))
			{
				MessageBox.Show("Sorry.The File For This System Do Not Exist.",sApplicationName,MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			else
			{
				FileInfo[] ListFileDLL = tgt.GetFiles("*.dll");
				FileInfo[] ListFileExe = tgt.GetFiles("*.exe");

                // Dll rows are added before exe rows, so the grid lists them in that order unless
                // it is sorted.
                foreach (FileInfo fi in ListFileDLL)
                {
					System.Diagnostics.FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(fi.FullName);
					dr = dsT.NewRow();
					dr["systemid"] = SystemID; 
					dr["dllname"]	= fi.Name;
					dr["dllversion"]= fvi.FileVersion ;
					dr["dlldate"]	= fi.CreationTime  ;
					dsT.Rows.Add(dr);
				}
				foreach(FileInfo fi in ListFileExe)
				{
					System.Diagnostics.FileVersionInfo fvi = FileVersionInfo.GetVersionInfo( fi.FullName);
					dr = dsT.NewRow();
					dr["systemid"] = SystemID; 
					dr["dllname"]	= fi.Name;
					dr["dllversion"]= fvi.FileVersion ;
					dr["dlldate"]	= fi.CreationTime  ;
					dsT.Rows.Add(dr);
				}
				BindGridData(dsT,"SYSTEMUPDATE" ,false );
				chkAll.Location  = new Point(53, 35);
			}
		}
		/// <summary>
		/// Sets FileDateTime on each CODEUPDATE row from the matching file found by
		/// CheckFileInFolder, then binds with lWeb false. Only rows whose file time is later than
		/// last_update reach the grid.
		/// </summary>
		private void LoadGridLocal(string foldername)
		{
			ArrayList brr = new ArrayList();
			// brr is read as a flat list of pairs: a file name at index j and its date/time at
			// j+1.
			CheckFileInFolder(foldername, ref brr);

			string sName = "";

			SystemXMLFileName = SystemID + ".XML";

			// Loads <SystemID>.XML into dsCodeUpdate, which UpdateFromLocalXML2 later keys and
			// saves back.
			dsCodeUpdate.ReadXml(SystemXMLFileName, System.Data.XmlReadMode .Auto);

			if (dsCodeUpdate.Tables.Count > 0)
			{
				// FileDateTime and Status are added when absent because BindGridData and the grid
				// read them.
				if (!dsCodeUpdate.Tables["CODEUPDATE"].Columns.Contains("FileDateTime")) dsCodeUpdate.Tables["CODEUPDATE"].Columns.Add("FileDateTime", typeof(DateTime));
				if (!dsCodeUpdate.Tables["CODEUPDATE"].Columns.Contains("Status")) dsCodeUpdate.Tables["CODEUPDATE"].Columns.Add("Status", typeof(string));
				foreach(DataRow dr in dsCodeUpdate.Tables["CODEUPDATE"].Rows)
				{	
					for(int j = 0; j < brr.Count; j++)
					{
						// Matching is an exact string compare after trimming, so a tablename of
						// ABC matches only a file listed as ABC.xml. Unmatched rows keep
						// FileDateTime empty and are skipped by BindGridData.
						sName = dr["tablename"].ToString().Trim() + ".xml";
						if (brr[j].ToString().Trim() == sName)
						{
							dr["FileDateTime"] = Convert.ToDateTime(brr[j+1]);
						}
					}
				}
				BindGridData(dsCodeUpdate.Tables["CODEUPDATE"],"CODEUPDATE", false); 
			}
		}
		
		/// <summary>
		/// Runs the import synchronously, then calls the completion handler directly with null. The
		/// wait label is therefore hidden and the finish page shown even when the import reported
		/// errors.
		/// </summary>
		private void UpdateFromLocalXML()
		{
			lbWait.Visible = true;
            UpdateFromLocalXML2();
			OnCallBackUpdate(null);
		}

		
		/// <summary>
		/// The signature fits AsyncCallback, but ar is not read. The finally block hides lbWait and
		/// moves to the finish page in every case.
		/// </summary>
		private void OnCallBackUpdate(IAsyncResult ar)
		{
			try
			{
			} 
			catch (Exception xe) 
			{
				MessageBox.Show("OnCallBackUpdate :" + xe.Message,sApplicationName, MessageBoxButtons.OK ,MessageBoxIcon.Information);
			} 
			finally 
			{ 
				lbWait.Visible = false; 
				SetFinishPage(); 
			}
		}
		/// <summary>
		/// Imports the downloaded file downCodeDir\&lt;tablename&gt;.xml for each checked grid row
		/// through cLib. When an import leaves cLib.errMessage empty, it copies the grid's server
		/// or file date into last_update of the matching dsCodeUpdate row. Afterwards it calls
		/// CreateDtUpdate and writes the whole CODEUPDATE table back with UpdateSystemXmlFile. Any
		/// exception is shown in a message box and skips the remaining steps.
		/// </summary>
		private void UpdateFromLocalXML2()
		{
			try
			{
			DataTable keyTable = dsCodeUpdate.Tables["CODEUPDATE"];
			DataColumn [] Parent = new DataColumn[2];
			Parent[0]= dsCodeUpdate.Tables["CODEUPDATE"].Columns["systemid"];		
			Parent[1]= dsCodeUpdate.Tables["CODEUPDATE"].Columns["tablename"];		
			// The two-column key (systemid, tablename) lets Rows.Find below locate a row from the
			// keys array in that same order. Setting it throws if the table holds duplicate or
			// null key values.
			keyTable.PrimaryKey = Parent ;

			object [] keys = new object[2];
			keys[0] = null;
			keys[1] = null;
		
			foreach(UltraGridRow dr in this.ugGrid.Rows)
			{
				if (dr.Cells["chkbox"].Value.Equals(true))
				{
					// errMessage is checked after each call, so a failed import shows its message
					// and leaves last_update unchanged for that row only; later rows are still
					// processed.
					cLib.InsertRecordFromXML(downCodeDir + dr.Cells["tablename"].Value.ToString().Trim() + ".xml");
					if (!cLib.errMessage.Equals("")) 
					{
						MessageBox.Show(cLib.errMessage,sApplicationName, MessageBoxButtons.OK ,MessageBoxIcon.Error);
					}
					else
					{
						keys[0] = dr.Cells["systemid"].Value.ToString().Trim();
						keys[1] = dr.Cells["tablename"].Value.ToString().Trim();
									
						DataRow row = dsCodeUpdate.Tables["CODEUPDATE"].Rows.Find(keys);
						if (row != null) 
						{
							// Web-built grids carry ServerLastUpdate and local ones FileDateTime
							// (see DtGrid), and whichever exists becomes last_update. BindGridData
							// needs a date strictly later than last_update, so the row is not
							// offered again.
							if (dr.Cells.Exists("ServerLastUpdate"))
							{
								row["last_update"]	=	Convert.ToDateTime(dr.Cells["ServerLastUpdate"].Value);
							}
							else if (dr.Cells.Exists("FileDateTime"))
							{
								row["last_update"]	=	Convert.ToDateTime(dr.Cells["FileDateTime"].Value);
							}
						}
					}

				}
			}

			CreateDtUpdate();
			UpdateSystemXmlFile(dsCodeUpdate.Tables["CODEUPDATE"]);
			
			}
			catch(Exception x)
			{
				System.Windows.Forms.MessageBox.Show("UpdateFromLocalXML2 " + x.Source + "\n" + x.Message + x.StackTrace ,sApplicationName,MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}
 
		#region DownloadAction
		/// <summary>
		/// For every table in dsCopy, writes it with its schema to downCodeDir\&lt;name&gt;.xml
		/// when a checked grid row has that tablename, and marks that row Downloaded;
		/// UpdateFromLocalXML2 imports these files. The form then switches to its update step: the
		/// buttons are renamed, and the checkbox column, chkAll and the download controls are
		/// disabled so the selection stays fixed.
		/// </summary>
		private void DownloadCode()
		{
			string tblName = "";

			foreach(System.Data.DataTable dt in dsCopy.Tables)
			{
				tblName  = dt.ToString();
				foreach(UltraGridRow dr in this.ugGrid.Rows)
				{
					if (dr.Cells["chkbox"].Value.Equals(true))
					{

						// A checked row whose tablename matches no table in dsCopy gets no file
						// and keeps an empty Status.
						if (!dr.Cells["tablename"].Value.ToString().Trim().Equals(tblName)) continue;
						dsCopy.Tables[tblName].WriteXml(downCodeDir + tblName + ".xml",System.Data.XmlWriteMode.WriteSchema);
						dr.Cells["Status"].Value = "Downloaded";
					}
				}
			}
		
			btnNext.Text = "Update Now";
			btnCancel.Text = "Update Later";
			ugGrid.DisplayLayout.Bands[0].Columns["chkbox"].CellActivation  = Infragistics.Win.UltraWinGrid.Activation.Disabled;

			chkAll.Enabled = false ;
			EnableControlDownload(false);

		}
		#endregion
		/// <summary>
		/// Adds the grid columns for sModule to dtG; an unknown module adds none. For CODEUPDATE
		/// the web and local variants differ only in the date column, ServerLastUpdate or
		/// FileDateTime, which BindGridData picks through sServerLastUpdate.
		/// </summary>
		private void DtGrid(string sModule,Boolean lWeb,ref DataTable dtG)
		{

			switch (sModule)
			{
				case "CODEUPDATE"	:

					if (lWeb)
					{
						dtG.Columns.Add("systemid",typeof(System.String));
						dtG.Columns.Add("tablename",typeof(System.String));
						dtG.Columns.Add("tabledesc",typeof(System.String));
						dtG.Columns.Add("last_update",typeof(System.DateTime));
						dtG.Columns.Add("ServerLastUpdate",typeof(System.DateTime));
						dtG.Columns.Add("Status",typeof(System.String));
					}
					else
					{

						dtG.Columns.Add("systemid",typeof(System.String));
						dtG.Columns.Add("tablename",typeof(System.String));
						dtG.Columns.Add("tabledesc",typeof(System.String));
						dtG.Columns.Add("last_update",typeof(System.DateTime));
						dtG.Columns.Add("FileDateTime",typeof(System.DateTime));
						dtG.Columns.Add("Status",typeof(System.String));
					}

					break;

				case "SYSTEMUPDATE"	:
					if (lWeb)
					{
						// BindGridData fills only systemid, dllname, lmajor, major, datemodify,
						// ServerLastUpdate and Status. lmajor holds the local version text and
						// major the server's dotted version.
						dtG.Columns.Add("systemid",typeof(System.String));
						dtG.Columns.Add("dllname",typeof(System.String));
						dtG.Columns.Add("lmajor",typeof(System.String));
						dtG.Columns.Add("lminor",typeof(System.String));
						dtG.Columns.Add("lbuild",typeof(System.String));
						dtG.Columns.Add("lrevision",typeof(System.String));
						dtG.Columns.Add("major",typeof(System.String));
						dtG.Columns.Add("minor",typeof(System.String));
						dtG.Columns.Add("build",typeof(System.String));
						dtG.Columns.Add("revision",typeof(System.String));
						dtG.Columns.Add("datemodify",typeof(System.DateTime));
						dtG.Columns.Add("ServerLastUpdate",typeof(System.DateTime));
						dtG.Columns.Add("Status",typeof(System.String));
					}
					else
					{
						// Local rows fill systemid, dllname, dllversion and dlldate from the table
						// built by LoadGridDllTemp.
						dtG.Columns.Add("systemid",typeof(System.String));
						dtG.Columns.Add("dllname",typeof(System.String));
						dtG.Columns.Add("lmajor",typeof(System.String));
						dtG.Columns.Add("lminor",typeof(System.String));
						dtG.Columns.Add("lbuild",typeof(System.String));
						dtG.Columns.Add("lrevision",typeof(System.String));
						dtG.Columns.Add("major",typeof(System.String));
						dtG.Columns.Add("minor",typeof(System.String));
						dtG.Columns.Add("build",typeof(System.String));
						dtG.Columns.Add("revision",typeof(System.String));
						dtG.Columns.Add("dllversion",typeof(System.String));
						dtG.Columns.Add("dlldate",typeof(System.DateTime));
					}

					break;
			}
		}
		/// <summary>
		/// Copies the rows of dt that qualify for sModule into a new grid table and binds it. lWeb
		/// tells whether dt came from a web source, with server dates and versions, or from local
		/// data.
		/// </summary>
		private void BindGridData(System.Data.DataTable dt,string sModule,Boolean lWeb)
		{
			bool lResult = false ;
			
			int iSMajor = 0;
			int iSMinor = 0;
			int iSBuild = 0;
			int iSRevision = 0;

			int iMajor = 0;
			int iMinor = 0;
			int iBuild = 0;
			int iRevision = 0;

			DataTable dtG = new DataTable("GRIDTB");
			DtGrid(sModule,lWeb,ref dtG);
			
			String sServerLastUpdate = "";

			if (lWeb) sServerLastUpdate = "ServerLastUpdate";
			else sServerLastUpdate = "FileDateTime";

			foreach(DataRow dr in dt.Rows)
			{
				lResult = false ;

				if (sModule.Equals("CODEUPDATE"))
				{
					// An empty date turns into an empty string through ToString, so such rows are
					// skipped. Otherwise a row is shown only when its date is strictly later than
					// last_update; equal dates count as up to date.
					if (dr[sServerLastUpdate].ToString().Equals("")) continue;

					if (Convert.ToDateTime(dr[sServerLastUpdate]) > (Convert.ToDateTime(dr["last_update"])))
					{
						DataRow drG = dtG.NewRow();
						drG["systemid"] = dr["systemid"];
						drG["tablename"] = dr["tablename"];
						drG["tabledesc"] = dr["tabledesc"];
						drG["last_update"] = dr["last_update"];
						drG[sServerLastUpdate] = dr[sServerLastUpdate];
						drG["Status"] = "";

						dtG.Rows.Add(drG);
					}

				}
				else if (sModule.Equals("SYSTEMUPDATE"))
				{
					string sLMajor = "0";
					string sLMinor = "0";
					string sLBuild = "0";
					string sLRevision = "0";
					
					// A missing local file keeps every part at 0. Such a file is shown as New
					// below and loses to any server version above 0.0.0.0.
					if (File.Exists(Application.StartupPath + "\\" + dr["dllname"].ToString()))
					{
                        Common.GetFileVersion(Application.StartupPath + "\\" + dr["dllname"].ToString(), ref sLMajor, ref sLMinor, ref sLBuild, ref sLRevision,ref errMsg);
					}
					iMajor = Convert.ToInt32(sLMajor);
					iMinor = Convert.ToInt32(sLMinor);
					iBuild = Convert.ToInt32(sLBuild);
					iRevision = Convert.ToInt32(sLRevision);

					// An empty server part counts as 0; local rows have no server parts.
					iSMajor = iSMinor = iSBuild = iSRevision = 0;
					if (lWeb && dr["smajor"].ToString() != "")
					{
						iSMajor = Convert.ToInt32(dr["smajor"].ToString());
					}
					if (lWeb && dr["sminor"].ToString() != "")
					{
						iSMinor = Convert.ToInt32(dr["sminor"].ToString());
					}
					if (lWeb && dr["sbuild"].ToString() != "")
					{
						iSBuild = Convert.ToInt32(dr["sbuild"].ToString());
					}
					if (lWeb && dr["srevision"].ToString() != "")
					{
						iSRevision = Convert.ToInt32(dr["srevision"].ToString());
					}

					if (iSMajor > iMajor)
					{
						lResult = true;
					}
					else if (iSMajor == iMajor )
					{
						if (iSMinor > iMinor)
						{
							lResult = true;
						}
						else if (iSMinor == iMinor)
						{
							if (iSBuild > iBuild)
							{
								lResult = true;
							}
							else if (iSBuild == iBuild)
							{
								if (iSRevision > iRevision)
								{
									lResult= true;
								}
							}
						}
					}

                    string sCompare = "";

					// The test is on the strings, so only parts that are exactly "0" give New.
					if (sLMajor == "0" && sLMinor == "0" && sLBuild =="0" && sLRevision == "0")
					{
						sCompare = "New";
					}
					else
					{
						sCompare = sLMajor + "." + sLMinor + "." + sLBuild + "." + sLRevision;
					}

					if (lWeb)
					{
						// Web rows without ServerLastUpdate are never shown, even when
						// bForceUpdate is set.
						if (dr["ServerLastUpdate"].ToString().Equals("")) continue ;
						if (!bForceUpdate)
						{
							if (lResult)
							{

								DataRow drG = dtG.NewRow();
								drG["systemid"] = dr["systemid"];
								drG["dllname"] = dr["dllname"];
								drG["lmajor"] = sCompare ;
								drG["major"] = dr["smajor"].ToString()+ "." + dr["sminor"].ToString() + "." + dr["sbuild"].ToString() + "." + dr["srevision"].ToString() ;
								drG["datemodify"] = dr["datemodify"];
								drG[sServerLastUpdate] = dr[sServerLastUpdate];
								drG["Status"] = "";

								dtG.Rows.Add(drG);
							}
						}
						else
						{

							// With bForceUpdate the row is listed whatever the comparison found,
							// including equal or older server versions.
							DataRow drG = dtG.NewRow();
							drG["systemid"] = dr["systemid"];
							drG["dllname"] = dr["dllname"];
							drG["lmajor"] = sCompare ;
							drG["major"] = dr["smajor"].ToString()+ "." + dr["sminor"].ToString() + "." + dr["sbuild"].ToString() + "." + dr["srevision"].ToString() ;
							drG["datemodify"] = dr["datemodify"];
							drG[sServerLastUpdate] = dr[sServerLastUpdate];
							drG["Status"] = "";

							dtG.Rows.Add(drG);

						}
					}
					else
					{
						// Local rows are always listed; lResult is not consulted here.
						DataRow drG = dtG.NewRow();
						drG["systemid"] = dr["systemid"];
						drG["dllname"] = dr["dllname"];
						drG["dllversion"] = dr["dllversion"];
						drG["dlldate"] = dr["dlldate"];
						dtG.Rows.Add(drG);
					}
				}
			}

			// In VIEWVERSION mode the filtered dtG is not used, and the grid shows <SystemID>.xml
			// as read. Reset first clears earlier tables and schema so ReadSchema rebuilds them
			// from the file. Constraints are turned off before reading so rows that break the
			// file's constraints do not stop the load.
			if (SelectOption().Equals("VIEWVERSION"))
			{
				dsASEM.Reset();
				dsASEM.EnforceConstraints = false; 
				
				dsASEM.ReadXml(SystemID + ".xml" , System.Data.XmlReadMode.ReadSchema); 
				
				ugGrid.DataSource = dsASEM;
			}
			else
			{
				ugGrid.DataSource = dtG;
				ugGrid.DataBind();
			}
		}
		/// <summary>
		/// Binds dt as given, without the filtering or column shaping of the other overload.
		/// </summary>
		private void BindGridData(System.Data.DataTable dt)
		{		
			ugGrid.DataSource = dt;
			ugGrid.DataBind();
		}
		
	}
}
