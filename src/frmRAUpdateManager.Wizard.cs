/*
 * Drives the update wizard: Next and Back move between the tabs, and the system update path
 * downloads each listed assembly into PATCH_TEMP. Downloads run as a chain: StartDownloadingFiles
 * starts one file, and each OnHttpDone calls it again. The field index counts the files already
 * started, and the chain ends when index reaches CalCheckList(). Download callbacks reach the form
 * through this.Invoke. Web service waits show a ProgressWindow whose worker polls IsComplete until
 * BindCode sets it. MoveToBackup and MoveFromTemp copy old files out of, and move new files into,
 * the system folder read from the INI file.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinGrid;
using System.Runtime.Remoting.Messaging;
using System.Diagnostics; 
using System.IO;
namespace SelfUpdater
{
    public partial class frmRAUpdateManager : System.Windows.Forms.Form
    {

        /// <summary>
        /// Parameterless delegate types passed to this.Invoke, so PerformStepPBar and PerformPatch
        /// run on the form's thread.
        /// </summary>
        delegate void PerformProgressBar();
        delegate void ChangeNextLbl();

        /// <summary>
        /// Signature of the asynchronous task whose completion OnEndDownloadingFiles handles;
        /// status comes back through the ref argument of EndInvoke.
        /// </summary>
        delegate void deleTask(string url, string destinationPath, ref bool status);
      
		#region "Useful Methods"
		//Start

		private void MoveToBackup() // backup old assemblies
		{
			try{
				// Backups go to BACKUP under the application folder, and file names are appended
				// directly, so the trailing backslash is needed.
				string backDir=System.AppDomain.CurrentDomain.BaseDirectory + "BACKUP\\";
				CLog.WriteToLog("Backup Folder :" + backDir);
				DirectoryInfo SourceDir = new DirectoryInfo(GetSysPath());
				FileInfo[] dllFiles =  SourceDir.GetFiles("*.dll" );
				FileInfo[] exeFiles =  SourceDir.GetFiles("*.exe" );

				// SYSTEMDLL is read with its schema from SystemID plus .xml only when the data set
				// lacks it. The dllname key is set on every call so Rows.Find lookups work.
				if (!dsASEM.Tables.Contains("SYSTEMDLL")) dsASEM.ReadXml(SystemID + ".xml", XmlReadMode.ReadSchema);
				dsASEM.Tables["SYSTEMDLL"].PrimaryKey = new DataColumn[] { dsASEM.Tables["SYSTEMDLL"].Columns["dllname"] };
				
				// Only files named in the check list are copied, compared after trimming; files
				// matching no entry are left alone.
				foreach(string chk in ArrayCheckList())
				{
					foreach(FileInfo exeFileTo in dllFiles) 
					{
						if(exeFileTo.Name.Trim() != chk.Trim())
							continue;
				
						// FileInfo.CopyTo without the overwrite flag throws when the target
						// exists, so an earlier backup of the same file is deleted first.
						if (System.IO.File.Exists(backDir + exeFileTo.Name))
							System.IO.File.Delete(backDir + exeFileTo.Name);

						CLog.WriteToLog("Backing up " + backDir + chk);

						exeFileTo.CopyTo(backDir  + chk);
					}
		
					foreach(FileInfo exeFileTo in exeFiles) 
					{
                         if(exeFileTo.Name.Trim() != chk.Trim())
							continue;

						if (System.IO.File.Exists(backDir + exeFileTo.Name))
							System.IO.File.Delete(backDir + exeFileTo.Name);

						CLog.WriteToLog("Backing up " + backDir + chk);

						exeFileTo.CopyTo(backDir  + chk);
					}
			}
		}
			catch (Exception x)
			{
				// A failure stops the remaining copies and is only logged; it does not reach the
				// caller.
				CLog.WriteToLog("Error moving to backup : " + x.Message);
			}
		
		}
        /// <summary>
        /// Reads the system folder from the INI file at CDINI_Path. WinSystemNo "0" reads section
        /// SYSTEM, and any other value n reads section SYSTEMn, so "2" reads SYSTEM2. The trailing
        /// backslash lets callers append a file name directly.
        /// </summary>
        private string GetSysPath()
        {

            Ini.IniFile CDINI = new Ini.IniFile(CDINI_Path);
            string DestinationFolder = "";
            if (WinSystemNo == "0")
            {
                DestinationFolder = CDINI.IniReadValue("SYSTEM", "SystemDirectory");

            }
            else
            {
                DestinationFolder = CDINI.IniReadValue("SYSTEM" + WinSystemNo, "SystemDirectory");

            }
            return DestinationFolder + "\\";
        }
		private void MoveFromTemp()  // move downloaded files to designated directory
		{
			string strArguments = "";
            string strBackupDir = downDir;
            // New files are taken from PATCH_TEMP under downDir, the folder StartHttpDownload
            // writes into.
            DirectoryInfo BackDir = new DirectoryInfo(strBackupDir + "PATCH_TEMP\\");

            try
            {
                if (!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + SystemID))
                    System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + SystemID);
                DirectoryInfo SourceDir = new DirectoryInfo(GetSysPath());
                CLog.WriteToLog("System Folder :" + SourceDir);

                FileInfo[] dllFiles = BackDir.GetFiles("*.dll");
                FileInfo[] exeFiles = BackDir.GetFiles("*.exe");

                // Unlike MoveToBackup, a missing table is loaded from Assemblies.xml. In both
                // methods the dllname key is set so each installed file's row can be found.
                if (!dsASEM.Tables.Contains("SYSTEMDLL")) dsASEM.ReadXml("Assemblies.xml", XmlReadMode.ReadSchema);
                dsASEM.Tables["SYSTEMDLL"].PrimaryKey = new DataColumn[] { dsASEM.Tables["SYSTEMDLL"].Columns["dllname"] };

                object[] keys = new object[1];

                // For each check-list name, a matching downloaded file is installed; a name with
                // no downloaded file is skipped.
                foreach (string chk in ArrayCheckList())
                {
                    // install dll files first
                    foreach (FileInfo exeFileTo in dllFiles)
                    {
                        if (exeFileTo.Name.Trim() != chk.Trim())
                            continue;

                        keys[0] = exeFileTo.Name;
                        DataRow row = dsASEM.Tables["SYSTEMDLL"].Rows.Find(keys);
                        // Stamps today's date on the file's SYSTEMDLL row; a file without a row is
                        // still installed.
                        if (row != null) row["datemodify"] = DateTime.Today;

                        //nasty FIX! hope this will work :(
                        if (exeFileTo.Name == "InitializedDLL.dll")
                        {
                            // InitializedDLL.dll goes to the application's startup folder instead
                            // of the system folder, replacing any copy there, and then the code
                            // waits 30 seconds.
                            CLog.WriteToLog("Updating " + Application.StartupPath + "\\" + chk);
                            if (System.IO.File.Exists(Application.StartupPath + "\\" + chk))
                                System.IO.File.Delete(Application.StartupPath + "\\" + chk);
                            exeFileTo.MoveTo(Application.StartupPath + "\\" + chk);
                            System.Threading.Thread.Sleep(30000);
                        }
                        else
                        {
                            // When the system needs registration, the old file is silently
                            // unregistered with regsvr32, and the code waits for that to finish
                            // before deleting the file. strArguments, set here, is reused to
                            // register the new file.
                            if (SysRequireReg)
                            {
                                strArguments = "\"" + SourceDir + chk + "\"";
                                Process.Start("regsvr32", strArguments + " /u /s").WaitForExit();
                            }

                            // MoveTo throws if the target exists, so the old file is deleted
                            // before the move.
                            if (System.IO.File.Exists(SourceDir + chk))
                            {
                                CLog.WriteToLog("File exist, deleting " + SourceDir + chk);
                                System.IO.File.Delete(SourceDir + chk);
                            }

                            CLog.WriteToLog("Updating " + SourceDir + chk);
                            exeFileTo.MoveTo(SourceDir + chk);
                            Thread.Sleep(30000);

                            if (SysRequireReg)
                            {
                                // Registration of the new file is started but not waited for.
                                Process.Start("regsvr32", strArguments + " /s");
                            }
                        }
                    }

                    // install exe files 
                    foreach (FileInfo exeFileTo in exeFiles)
                    {
                        if (exeFileTo.Name.Trim() != chk.Trim())
                            continue;

                        keys[0] = exeFileTo.Name;
                        DataRow row = dsASEM.Tables["SYSTEMDLL"].Rows.Find(keys);
                        if (row != null) row["datemodify"] = DateTime.Today;

                        // A running process whose name equals the exe name without its
                        // four-character .exe suffix (MyApp.exe matches MyApp) is killed after a
                        // message. The code waits for it to exit so the file can be replaced.
                        foreach (Process App in Process.GetProcesses())
                        {
                            if (App.ProcessName.Trim().Equals(exeFileTo.Name.Substring(0, exeFileTo.Name.Length - 4))) //deduct .exe length
                            {
                                MessageBox.Show(App.ProcessName + " application will be closed in order to install the new version.", sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                App.Kill();
                            App.WaitForExit();
                            }
                        }
                        if (System.IO.File.Exists(SourceDir + chk))
                        {
                            CLog.WriteToLog("File exist, deleting " + SourceDir + chk);
                            System.IO.File.Delete(SourceDir + chk);
                        }

                        CLog.WriteToLog("Updating " + SourceDir + chk);
                        exeFileTo.MoveTo(SourceDir + chk);

                    }
                }
            }
            catch (Exception x)
            {
                // The failure is logged and rethrown, so the caller sees it, and files not yet
                // moved stay in PATCH_TEMP.
                CLog.WriteToLog("Error updating system : " + x.Message);
                throw;
            }

		}
		//End
		#endregion

		#region "Downloading File"
		//Start
		internal void StartDownloadingFiles()
		{
			//Check progress bar
			pBar.Minimum=0;
			// The maximum is one more than the file count. With 3 files the bar runs from 0 to 4,
			// and PerformStepPBar, which sets it to index, ends at 3.
			pBar.Maximum= (CalCheckList() + 1);

			// Once index reaches CalCheckList() the chain is finished and completion is reported.
			// For a patch download, PerformPatch then runs on the form's thread, and it always
			// exits the application.
			if(index >= CalCheckList())
			{
		
				FireOnWsProceesStatusEvent(true, "Process Completed Successfully.");
				CheckNewAssemblies.CheckSelfNewFiles();

                if (DownloadingPatch)
                {
                    this.Invoke(new ChangeNextLbl(PerformPatch));
                }
				return;
			}
			else
			{
                // Each call starts one download and advances index; the next call comes from
                // OnHttpDone, so files download one at a time. With an empty check list, index is
                // advanced by recursion until it meets CalCheckList().
                if (ArrayCheckList().Length != 0)
                {
                    StartHttpDownload(ArrayCheckList()[index], URLAsm);
                    index++;
                }
                else
                {
                    index++;
                    StartDownloadingFiles();
                  
                }
			}
        }
       
        private void StartHttpDownload(string filename, string downloadUrl)
        {
            http = new HttpDownAsyn();
            // Each file is fetched from downloadUrl/SystemID/filename.
            http.URL = downloadUrl + "/" + SystemID + "/" + filename;

            http.OnHttpError += new CommonDelegate(OnHttpError);
            http.OnHttpDone +=new CommonDelegate(OnHttpDone);
            http.OnReceiveData += new CommonDelegate(OnReciveHttpData);
            http.OnReceiveHttpResponse += new CommonDelegate(OnReceiveHttpResponse);

            if (!System.IO.Directory.Exists(downDir + "PATCH_TEMP"))
                System.IO.Directory.CreateDirectory(downDir + "PATCH_TEMP");
            // Files are written into PATCH_TEMP, which MoveFromTemp later moves files out of.
            http.DownloadPath = downDir + "PATCH_TEMP\\";
            
            // The per-file counters are reset before the response handler sets the content length
            // and the data handler adds received bytes.
            nTotal = 0;
            nContentLen = 0;
            FireOnHttpFileStartDownloadEvent(filename);
            http.StartDownload();
        }
        internal void OnReciveHttpData(object sender, HttpEventArgs e)
        {
            nTotal += e.ByteRecv;

            // Percent of the current file: 512 of 2048 bytes gives 25. The value is capped at 100
            // and passed on as a percentage, not a byte count.
            double recv = ((double)nTotal / (double)nContentLen) * 100;
            int CurDown = Convert.ToInt32(recv);
            if (CurDown > 100) CurDown = 100;
            FireOnHttpReceiveFileEvent(CurDown);
        }
        public virtual void OnHttpDone(object sender, HttpEventArgs e)
        {
            try
            {
                // A file arrives as its name plus .jdw. On completion any existing file with the
                // final name is removed and the .jdw file is renamed. A failure is only kept in
                // _errormsg, and the chain still moves on.
                if (System.IO.File.Exists(downDir + "PATCH_TEMP" + "\\" + http.FileName))
                    System.IO.File.Delete(downDir + "PATCH_TEMP" + "\\" + http.FileName);

                System.IO.File.Move((downDir + "PATCH_TEMP" + "\\" + http.FileName) + ".jdw", (downDir + "PATCH_TEMP" + "\\" + http.FileName));
            }
            catch (Exception x)
            {
                _errormsg = x.Message;
            }
            // http.FileName is read before CloseHttp sets http to null, so this order must stay.
            GlobalFilename = http.FileName;
            FireOnHttpFileDownloadedEvent(http.FileName);
            CloseHttp();
			
            if (SystemUpdate)
            {
                // Runs PerformStepPBar on the form's thread and waits for it before the next
                // download begins.
                this.Invoke(new PerformProgressBar(PerformStepPBar));
            }
            nFileCount++;
            // Starts the next file, or finishes the chain when none remain.
            StartDownloadingFiles();
        }

        internal void OnHttpError(object sender, HttpEventArgs e)
        {
            // An error stops the chain: the message is recorded and the request closed, but
            // StartDownloadingFiles is not called again.
            FireOnHttpErrorEvent(e.SockMsg);
            _errormsg = e.SockMsg;
            CloseHttp();
        }

        internal void OnEndDownloadingFiles(IAsyncResult ar)
        {

            try
            {
                AsyncResult ar2 = (AsyncResult)ar;
                deleTask task = (deleTask)ar2.AsyncDelegate;
                bool status = false;
                // EndInvoke rethrows any exception raised by the task, and it is reported here as
                // a failed process.
                task.EndInvoke(ref status, ar);

                FireOnWsProceesStatusEvent(true, "Process successfully completed.");
            }
            catch (Exception x)
            {
                FireOnWsProceesStatusEvent(false, "Error in Process " + x.Message);
            }
        }
        internal void OnReceiveHttpResponse(object sender, HttpEventArgs e)
        {
            // Supplies the content length that OnReciveHttpData divides by; StartHttpDownload
            // resets it to zero for each file.
            nContentLen = e.CurrentContentLen;
        }
		#endregion

        /// <summary>
        /// Stops the current request and unhooks its done and error handlers. A second call does
        /// nothing because http is then null.
        /// </summary>
        internal void CloseHttp()
        {
            if (http == null)
                return;

            http.StopDownload();
            http.OnHttpError -= new CommonDelegate(OnHttpError);
            http.OnHttpDone -= new CommonDelegate(OnHttpDone);
            http = null;
        }

		#region "UI Event"
		//Start

        private void btnNext_Click(object sender, System.EventArgs e)
        {
                // Dispatches Next by the current tab index; tabs 4 and 5 both run BtnNextTab5.
                switch(uTab.SelectedTab.Index)
                {
                    case 0:
                        BtnNextTab0();
                        break;
                    case 1:
                        BtnNextTab1();
                        break;
                    case 2:
                        BtnNextTab2();
                        break;
                    case 3:
                        BtnNextTab3();
                        break;
                    case 4:
                        BtnNextTab5();
                        break;
                    case 5:
                        BtnNextTab5();
                        break;
                    default:
                        break;
                }

                // Off the options tab, and when SelectOption() returns none of VIEWVERSION,
                // SYSTEMUPDATE or UPDATECODE, the control buttons are disabled on tabs 4 and 5 and
                // enabled elsewhere.
                if (!uTab.SelectedTab.Index.Equals(0) && !SelectOption().Equals("VIEWVERSION") && !SelectOption().Equals("SYSTEMUPDATE") && !SelectOption().Equals("UPDATECODE"))
                {


                    if (uTab.SelectedTab.Index.Equals(5))
                    {
                        EnableControlButton(false);
                    }//report
                    else
                    {
                        if (uTab.SelectedTab.Index.Equals(4))
                        {
                            EnableControlButton(false);
                        }
                        else
                        {
                            EnableControlButton(true);
                        }
                    }//System Update
                }
        }
		private void BtnNextTab0()
		{
            CheckOptionVal();
           
		}
		private void BtnNextTab1()
		{
                // When CheckRecord holds, lCallWebservice records the call and the web service
                // check runs; otherwise the wizard goes to the finish page. The control buttons
                // end disabled in both cases.
                if (CheckRecord())
                {
					lCallWebservice=true;
					WSCheckAssemblies();
                }
                else
                {
                    SetFinishPage();
                }

			EnableControlButton(false);
		}


        public bool CheckINI()
        {
            if (System.IO.File.Exists(CDINI_Path))
                return true;
            else
                return false;
        }
		private void BtnNextTab2()
		{
			EnableControlDownload(true);

            // Downloads go under the application folder, and StartHttpDownload creates PATCH_TEMP
            // beneath it.
            downDir = System.AppDomain.CurrentDomain.BaseDirectory + "\\";
			btnNext.Enabled = false;
			btnNext.Text = "Wait";
			ugGrid.Enabled = false;
			lblUpdateMsg.Text = "Please wait, download in progress ...";
			lblUpdateMsg.Visible = true;    
          
            // With Retrieve checked, every grid row is marked, counted into iTotalFiles and the
            // first download starts, with the label showing 1/total. With no rows the finish page
            // is shown. With Retrieve unchecked, UpdateNewDll runs and then the finish page is
            // shown.
            if (chkRetrieve.Checked)
            {
                SystemUpdate = true;
                if (ugGrid.Rows.Count > 0)
                {
                    foreach (UltraGridRow Rows in ugGrid.Rows)
                    {
                        iTotalFiles++;
                        Rows.Cells[0].Value = true;
                    }
                    DownloadingPatch = true;
                    iCurrentFile = 1;
                    lblStatus.Text = "Downloading " + iCurrentFile + "/" + iTotalFiles + " file(s) ... ";
                    StartDownloadingFiles();
                }
                else
                {
                    SetFinishPage();
                }
            }
            else
            {
                UpdateNewDll();
                SetFinishPage();
            }
		}
		private void BtnNextTab3()
		{
               
            UpdateFromLocalXML();
		}
		private void BtnNextTab4()
		{
            CheckEMSVal();
           uTab.Tabs[5].Selected=true;
		}
		private void BtnNextTab5()
		{
            // A row must be selected in the systems grid before CheckSystemVal runs; otherwise
            // only a message is shown.
            if(ugSystem.Selected.Rows.Count>0){
                    CheckSystemVal();
            }else{
                    MessageBox.Show("Please select system to update", sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

			
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			// Back selects the previous tab, and from the options tab it goes to the systems tab,
			// 4. When the options tab is current afterwards, the control buttons end disabled.
			switch(uTab.SelectedTab.Index)
			{
				case 0:
					BtnBackTab0();
				    EnableControlButton(false);
					break;	
				case 1:
					BtnBackTab1();
					break;
				case 2:
					BtnBackTab2();
					break;
				case 3:
					BtnBackTab3();
					break;		
				default:
					break;
			}
            if (uTab.SelectedTab.Index.Equals(0))EnableControlButton(false);
		}

		private void BtnBackTab0()
		{
			uTab.Tabs[4].Selected=true;
		}
		private void BtnBackTab1()
		{
			uTab.Tabs[0].Selected=true;
		}
		private void BtnBackTab2()
		{
			uTab.Tabs[1].Selected=true;
		}
		private void BtnBackTab3()
		{
			uTab.Tabs[2].Selected=true;
			// Leaving tab 3 restores the Next caption, which other steps change.
			btnNext.Text="Next >";
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// The caption picks the action. Cancel deletes every file in the XML folder under the
			// application folder and exits. Finish exits. Any other caption, such as Update Later
			// set by BindCode, goes to the finish page.
			if(btnCancel.Text.Equals("Cancel"))
			{
                DirectoryInfo tempDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + "\\XML\\");
                if (tempDir.GetFiles().Length != 0)
                {
                    FileInfo[] xmlFiles = tempDir.GetFiles();
                    foreach (FileInfo xmlFile in xmlFiles)
                    {
                        xmlFile.Delete();
                    }
                }

				Application.Exit();
			}
			else
			{
				if(btnCancel.Text.Equals("Finish"))
					Application.Exit();
				else
					SetFinishPage();
			}
		}

		private void uTab_SelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
		{
			// not a good practice but will get through at this time
            switch (uTab.SelectedTab.Index)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                default:
                    break;
            }
		}

		//Start
		private void uTab_SelectedTabChanging(object sender, SelectedTabChangingEventArgs e)
		{
			// Returns when no tab is selected, since Index cannot be read then.
			if(uTab.SelectedTab == null) return;
			int tabIndex = uTab.SelectedTab.Index;

			switch(tabIndex)
			{
				case 0:
					break;
				case 1:
					if (uTab.ActiveTab.Index.Equals(0) && this.lCallWebservice==true)
					{
					}
					break;
				case 2:
					break;
			}
		}
		//End
		#endregion

        #region"Others"
        private void ShowProgressUI()
        {
            // The worker is queued before ShowDialog, which blocks here until the worker's End
            // closes the dialog.
            ProgressWindow dlg = new ProgressWindow();
            dlg.Text = "Connecting...";
            ThreadPool.QueueUserWorkItem(new WaitCallback(DoSomeWork), dlg); // for background process
            dlg.ShowDialog();
        }

        /// <summary>
        /// Runs on a pool thread and polls every 100 ms until IsComplete is set, which BindCode
        /// does, or until Cancel is pressed in the dialog. A cancel seen after the pause asks for
        /// confirmation, and Yes ends the wait. The finally block always calls End, so the dialog
        /// closes on every exit path.
        /// </summary>
        private void DoSomeWork(object status)
        {
            IProgressCallback cbStatus = status as IProgressCallback;

            try
            {
                while (!IsComplete)
                {
                    if (cbStatus.IsAborting)
                    {
                        return;
                    }

                    Thread.Sleep(100);

                    if (cbStatus.IsAborting)
                    {
                        if (MessageBox.Show("You are about to disconnect the connection to web service.\nYou want to continue?", sApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            return;
                        else
                            IsComplete = false;

                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (ThreadInterruptedException)
            {
            }
            finally
            {
                if (cbStatus != null)
                {
                 
                    cbStatus.End();
                }
            }
        }

        private void EnableControlCallBack(bool bEnable)
        {
            btnNext.Enabled = bEnable;
            btnBack.Enabled = bEnable;
            btnCancel.Enabled = bEnable;
            ugGrid.Enabled = bEnable;
            // Stop is always put in the opposite state to the other controls.
            btnStop.Enabled = (!bEnable);
        }

        private void ShowCallBack(bool bVisible)
        {
            chkAll.Visible = bVisible;
        }

        /// <summary>
        /// On success, clears the XML folder, starts RA_Patch.exe from the startup folder and
        /// exits. On error, shows the message and exits, so the application ends either way.
        /// </summary>
        private void PerformPatch()
        {
            if (GetErrorMessage.Equals(""))
            {
                DirectoryInfo tempDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + "\\XML\\");
                if (tempDir.GetFiles().Length != 0)
                {
                    FileInfo[] xmlFiles = tempDir.GetFiles();
                    foreach (FileInfo xmlFile in xmlFiles)
                    {
                        xmlFile.Delete();
                    }
                }
                
                Process.Start(Application.StartupPath +  "\\RA_Patch.exe");
                Application.Exit();
            }
            else
            {
                MessageBox.Show(GetErrorMessage + "\nApplication will be closed.", sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
            
        }

        private void ChangeBtnNext()
        {
            // Acts only on an error: the message is shown and the application exits.
            if (GetErrorMessage.Equals(""))
            {
            }
            else
            {
                MessageBox.Show(GetErrorMessage + "\nApplication will be closed.", sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
        }
        private void PerformStepPBar()
        {
            // index was advanced when the current file started, so when OnHttpDone calls this it
            // equals the number of files finished.
            pBar.Value = index;
     
            foreach (UltraGridRow row in ugGrid.Rows)
            {
                // An empty GlobalFilename marks every checked row Downloaded; otherwise only the
                // checked row whose dllname equals it is marked.
                if (GlobalFilename == "") // for self update
                {
                    if (row.Cells["chkbox"].Value.Equals(true))
                    {
                        row.Cells["Status"].Value = "Downloaded";
                        foreach (DataRow updr in dsASEM.Tables["SYSTEMDLL"].Rows)
                        {
                            // A SYSTEMDLL row matches on both dllname and systemid, and
                            // AcceptChanges leaves it unmodified. iCurrentFile advances once per
                            // matched row: after the first of three files it goes from 1 to 2 and
                            // shows 2/3.
                            if (updr["dllname"].ToString() == row.Cells["dllname"].Value.ToString() && updr["systemid"].ToString() == row.Cells["systemid"].Value.ToString())
                            {
                                updr.BeginEdit();
                                updr["Status"] = "Downloaded";
                                updr.EndEdit();
                                updr.AcceptChanges();

                                //update count file counter
                                iCurrentFile++;
                                lblStatus.Text = "Downloading " + iCurrentFile + "/" + iTotalFiles + " file(s) ... ";

                            }
                        }

                    }
                }
                else
                {
                    if (row.Cells["chkbox"].Value.Equals(true) && row.Cells["dllname"].Value.ToString() == GlobalFilename)
                    {
                        row.Cells["Status"].Value = "Downloaded";
                        foreach (DataRow updr in dsASEM.Tables["SYSTEMDLL"].Rows)
                        {
                            if (updr["dllname"].ToString() == row.Cells["dllname"].Value.ToString() && updr["systemid"].ToString() == row.Cells["systemid"].Value.ToString())
                            {
                                updr.BeginEdit();
                                updr["Status"] = "Downloaded";
                                updr.EndEdit();
                                updr.AcceptChanges();

                                //update count file counter
                                iCurrentFile++;
                                lblStatus.Text = "Downloading " + iCurrentFile + "/" + iTotalFiles + " file(s) ... ";
                            }

                        }
                    }
                }
            }

        }

        #endregion

      
        #region "Event Firing"
        /// <summary>
        /// Each Fire method calls its handler only when one is attached; the HTTP ones also write
        /// to the console.
        /// </summary>
        internal void FireOnHttpErrorEvent(String Message)
        {
            if (httpErrorMessage != null) httpErrorMessage(Message);
            Console.WriteLine(Message);
        }
        internal void FireOnHttpFileDownloadedEvent(String FileName)
        {
            if (httpFileDownloaded != null) httpFileDownloaded(FileName);
            Console.WriteLine(FileName);
        }
        internal void FireOnHttpFileStartDownloadEvent(String FileName)
        {
            if (httpFileStartDownload != null) httpFileStartDownload(FileName);
            Console.WriteLine(FileName);
        }
        internal void FireOnHttpReceiveFileEvent(int bytesReceive)
        {
            if (httpReceiveFile != null) httpReceiveFile(bytesReceive);
            Console.WriteLine(bytesReceive.ToString());
        }
        internal void FireOnCheckLocalFileEvent(Boolean Start, int totalFiles, string Message)
        {
            if (checkLocalFile != null) checkLocalFile(Start, totalFiles, Message);
        }
        internal void FireOnCheckingFilesEvent(int numFiles)
        {
            if (checkingLocalFile != null) checkingLocalFile(numFiles);
        }

        internal void FireOnWsProceesStatusEvent(bool Sucess, string Message)
        {
            if (wsProcessStatus != null) wsProcessStatus(Sucess, Message);
        }

        #endregion

        private void frmRAUpdateManager_FormClosing(object sender, FormClosingEventArgs e)
        {
           
        }

        private void BindCode(DataSet ds)
        {
            
            try
            {
                // Adds the two status columns on first use, so later calls find them present.
                if (!dsCodeUpdate.Tables["CODEUPDATE"].Columns.Contains("ServerLastUpdate")) 
                    dsCodeUpdate.Tables["CODEUPDATE"].Columns.Add("ServerLastUpdate", typeof(DateTime));
                if (!dsCodeUpdate.Tables["CODEUPDATE"].Columns.Contains("Status"))
                    dsCodeUpdate.Tables["CODEUPDATE"].Columns.Add("Status", typeof(string));


                if (ds.Tables.Count > 0)
                {
                    // Stamps the CODEUPDATE rows whose tablename equals the name of the first
                    // table the service returned.
                    DataRow[] rows = dsCodeUpdate.Tables["CODEUPDATE"].Select("tablename='" + ds.Tables[0].TableName.Trim() + "'");
                    foreach (DataRow row in rows)
                    { 
                        row["ServerLastUpdate"] = System.DateTime.Now.ToLongTimeString(); 
                    }
                }

                // Setting IsComplete ends the DoSomeWork loop, which closes the progress dialog.
                // The buttons become Update Now and Update Later, and btnCancel_Click treats
                // Update Later as a step to the finish page.
                IsComplete = true;
                btnNext.Text = "Update Now";
                btnCancel.Text = "Update Later";
                ugGrid.DisplayLayout.Bands[0].Columns["chkbox"].CellActivation = Activation.NoEdit;
                chkAll.Enabled = false;
                EnableControlDownload(false);

            }
            catch (Exception x)
            {
                MessageBox.Show("BindCode " + x.Message + x.Source, sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Also set on failure, so the progress dialog still closes.
                IsComplete = true;
            }

        }
        /// <summary>
        /// Despite the parameter name, FireOnHttpReceiveFileEvent passes the 0 to 100 percentage
        /// from OnReciveHttpData.
        /// </summary>
        public delegate bool HttpReceiveFilePercentDelegate(int bytesReceived); // percent
        public delegate void HttpDownloadFileDoneDelegate(String FileName);
        public delegate void HttpErroMessageDelegate(String Message);
        public delegate void CheckLocalFilesDelegate(Boolean Start, int totalFiles, string Message);
        public delegate bool CheckingFilesDelegate(int numFiles);
        public delegate void WsProceesStatusDelegate(Boolean Sucess, string Message);
	
    }
}
