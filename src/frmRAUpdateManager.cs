/*
 * A Windows Forms update wizard that reads an INI file listing installed systems, shows them in a
 * grid and routes the user's chosen option to code-table updates, assembly updates or a version
 * view. On load it sets the working folder, shows its own version, may take the INI path from app
 * settings, checks the INI's system folders and creates its working folders, then lists the
 * systems from the INI sections. The grid selection and radio buttons set shared fields such as
 * SystemID and SysBased, which later steps read. Update records are kept in DataTables and written
 * as XML files named after SystemID. The version view reads those records back and compares them
 * with the dates of XML files found on disk.
 */
namespace SelfUpdater
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
    using Logfile;
    

	public partial class frmRAUpdateManager : System.Windows.Forms.Form{
        private System.ComponentModel.IContainer components = null;
        private System.Data.DataTable dtGrid = new DataTable();
        private RAUpdateManager.CodeUpdateLib.CodeUpdateLib cLib = new RAUpdateManager.CodeUpdateLib.CodeUpdateLib();
        /// <summary>
        /// Public instance fields, so other code holding the form can reach them.
        /// </summary>
        public RASYS_Service cs = new RASYS_Service();
        public RACODE_Service sc = new RACODE_Service();
        private ProgressUI.PBar fpbar = new SelfUpdater.ProgressUI.PBar();
		public Method.Methods method = new SelfUpdater.Method.Methods();
		/// <summary>
		/// Read while the form is constructed: the "Application Name" key must exist in app
		/// settings, or calling ToString on the missing value throws before the form is shown.
		/// </summary>
		public string sApplicationName = System.Configuration.ConfigurationSettings.AppSettings["Application Name"].ToString();
		public System.Data.DataSet dsOpenCont = new DataSet();
		public System.Data.DataSet dsCheckRecord = new DataSet();
		public System.Data.DataSet dsCheckSys = new DataSet();
		public System.Data.DataSet dsOpenCD = new DataSet();
		public System.Data.DataSet dsOpenTb = new DataSet();
		public string GlobalFilename = "";
		public int iTotalSystem=0;
		private System.Data.DataSet dsCopy = new DataSet();
		private System.Data.DataSet dsAsm = new DataSet();
		public System.Data.DataSet dsAnn = new DataSet();
		public System.Data.DataSet dsFm = new DataSet();
		public System.Data.DataSet dsSys = new DataSet();
		private string AgendCode = "";
		private string SerialNo = "";
		private string SystemID = "";
		private string SysBased = "";
		private string SysDosMode = "";
		private string WinSystemNo = "0";
		/// <summary>
		/// Also used as scratch by ListSystem, which leaves it holding the value from the last INI
		/// section it read.
		/// </summary>
		private bool SysRequireReg = false;
		//********************For Updater***********************//
		private bool SystemUpdate = false;
		private bool bForceUpdate = false;
		private bool lCallWebservice = false;
		private bool DownloadingPatch = false;
		private bool IsComplete=false;
		private System.Data.DataSet dsASEM = new DataSet();
		private System.Data.DataSet dsMENT = new DataSet();
		public int iTotalFiles=0;
		public int iCurrentFile=0;
		/// <summary>
		/// Default INI location; frmRAUpdateManager_Load replaces it with the "INI" app setting
		/// unless that setting is "-".
		/// </summary>
		public string CDINI_Path = Application.StartupPath + @"\CD.INI";

		internal HttpDownAsyn http=null;
		internal long nTotal=0;
		internal long nContentLen=0;
		internal string _errormsg="";
		internal int nFileCount=0;
		/// <summary>
		/// Program base folder with a trailing backslash; CreateDownCodeDir rebuilds it and builds
		/// downCodeDir from it.
		/// </summary>
		internal string downDir=System.AppDomain.CurrentDomain.BaseDirectory + "\\";
		internal string downCodeDir="";
		internal string getDir="";
        private Common Common = new Common();
        internal int index = 0;
        private System.Data.DataSet dsCodeUpdate = new DataSet();
        private System.Data.DataSet dsUpdate = new System.Data.DataSet();
        /// <summary>
        /// The table's name "CODEUPDATE" is how UpdateSystemXmlFile and LoadGridVersion find it in
        /// their DataSets.
        /// </summary>
        private System.Data.DataTable dtUpdate = new DataTable("CODEUPDATE");
        /// <summary>
        /// The table's name "SYSTEMDLL" is how UpdateAssemblies finds it inside dsUpdate.
        /// </summary>
        private System.Data.DataTable dtSelfUpdater = new DataTable("SYSTEMDLL");
		private System.Data.DataTable dtSystem = new DataTable("SYSTEM");
		internal string URLAsm = "";
		internal string URLXML = "";
		internal string  SystemXMLFileName = "";
		private string errMsg = "";
		private HttpReceiveFilePercentDelegate httpReceiveFile;
		private HttpDownloadFileDoneDelegate httpFileDownloaded;
		private HttpDownloadFileDoneDelegate httpFileStartDownload;
		private HttpErroMessageDelegate httpErrorMessage;
		private CheckLocalFilesDelegate checkLocalFile;
		private CheckingFilesDelegate checkingLocalFile;
		private WsProceesStatusDelegate wsProcessStatus;
		private UpdateFile updateFile;

		#region *** Event handlers ***
		/// <summary>
		/// Each event stores its handlers in the private delegate field above it. The Synchronized
		/// attribute locks add and remove on the instance, so handlers subscribed from several
		/// threads are not lost.
		/// </summary>
		public event HttpReceiveFilePercentDelegate OnHttpReceiveFileEvent{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ httpReceiveFile += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ httpReceiveFile -= value; }
		}
		public event HttpDownloadFileDoneDelegate OnHttpFileDownloadedEvent{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ httpFileDownloaded += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ httpFileDownloaded -= value; }
		}
		public event HttpDownloadFileDoneDelegate OnHttpFileStartDownloadEvent{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ httpFileStartDownload += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ httpFileStartDownload -= value; }
		}
		public event HttpErroMessageDelegate OnHttpErroMessageEvent{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ httpErrorMessage += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ httpErrorMessage -= value; }
		}
		public event CheckLocalFilesDelegate OnCheckLocalFileEvent{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ checkLocalFile += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ checkLocalFile -= value; }
		}
		public event CheckingFilesDelegate OnCheckingLocalFileEvent{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ checkingLocalFile += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ checkingLocalFile -= value; }
		}
		public event WsProceesStatusDelegate OnWsProceesStatusEvent{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ wsProcessStatus += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ wsProcessStatus -= value; }
		}
		public event UpdateFile OnUpdateEvent{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ updateFile += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ updateFile -= value; }
		}

		#endregion

		/// <summary>
		/// Exposes _errormsg, which stays empty until some code sets it.
		/// </summary>
		public string GetErrorMessage{
			get{
				return _errormsg;
			}
		}

		public frmRAUpdateManager(){
			InitializeComponent();
			// Connects the four download events to the progress bar object, so whatever raises
			// them drives its start, percent, done and error display.
			OnHttpFileStartDownloadEvent += new HttpDownloadFileDoneDelegate(fpbar.OnFileStart);
			OnHttpReceiveFileEvent += new HttpReceiveFilePercentDelegate(fpbar.OnReceiveFile);
			OnHttpFileDownloadedEvent += new HttpDownloadFileDoneDelegate(fpbar.OnFileDone);
			OnHttpErroMessageEvent += new HttpErroMessageDelegate(fpbar.OnError);
		}

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		static void Main(){
			Application.Run(new frmRAUpdateManager());
		}

		private void frmRAUpdateManager_Load(object sender, System.EventArgs e){
			// The records and downloads are read by relative paths: they resolve in the program's folder.
			Environment.CurrentDirectory = Application.StartupPath;
			string m_Major = "0";
			string m_Minor = "0";
			string m_build = "0";
			string m_Revision = "0";
            Common.GetFileVersion(Application.StartupPath + "\\SelfUpdater.dll", ref m_Major, ref  m_Minor, ref  m_build, ref  m_Revision, ref errMsg);
            lblVersion.Text = "Version " + m_Major + "." + m_Minor + "." + m_build + "." + m_Revision;
			
			if (System.Configuration.ConfigurationSettings.AppSettings["INI"] != "-"){
				CDINI_Path = System.Configuration.ConfigurationSettings.AppSettings["INI"];
			} 
            

            notifyIcon2.Icon = new Icon(Application.StartupPath + "\\images\\pellatro.ico");
			SystemXMLFileName = SystemID + ".XML";
			EnableControlButton(false);

            URLAsm = System.Configuration.ConfigurationSettings.AppSettings["AssembliesURL"];
            URLXML = System.Configuration.ConfigurationSettings.AppSettings["XMLURL"];
			// An empty string means success; any other text is an error that is shown, but loading
			// goes on and ListSystem still runs.
			string sConfigMsg = Initialize_Configuration();
			if (sConfigMsg != "") MessageBox.Show(sConfigMsg, sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			ListSystem();

			// After the grid is filled, the shared fields default to the updater's own entry;
			// CheckSystemVal replaces them with the selected grid row.
			SystemID = "UPMGR";
			SysBased = "WIN";
			SysRequireReg = false;
			SystemUpdate = true;
			bForceUpdate = false;
			BtnNextTab1();
            CLog.LogFilename = Application.StartupPath + @"\Log\Event.log";
            // If the log under Log\Event.log cannot be opened, the user is told and the
            // application is asked to exit.
            if (!CLog.OpenLogFile())
            {
                MessageBox.Show("Error creating Log file.", sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }

		}

 
		/// <summary>
		/// Returns "" on success or an error text. Section "SYSTEM" is read first, then "SYSTEM1",
		/// "SYSTEM2" and so on until one has an empty SystemDirectory, for at most 99 more. For
		/// example, with SYSTEM, SYSTEM1 and SYSTEM2 set and SYSTEM3 empty, iCounter goes 1, 2, 3
		/// and the loop stops, so iTotalSystem becomes 3.
		/// </summary>
		private string Initialize_Configuration(){
			if(!System.IO.File.Exists(CDINI_Path)){
				return "System Configuration file missing.";
			}
			else{
				SelfUpdater.Ini.IniFile oIni = new SelfUpdater.Ini.IniFile(CDINI_Path);
				int iCounter=0;
				AgendCode = oIni.IniReadValue("GENERAL","AC");
				SerialNo = oIni.IniReadValue("GENERAL","SerialNo");
				iTotalSystem = 0;

				string val = oIni.IniReadValue("SYSTEM","SystemDirectory");
				if(val!=""){
					iCounter++;
					// A folder that is missing returns at once: iTotalSystem stays 0 and the
					// working folders below are not created.
					if(!System.IO.Directory.Exists(val + "\\")){
						return "Invalid path in System Configuration file.";
					}
					// iCounter is both the count so far and the number of the next section, since
					// section n is the (n+1)th system.
					for(int loopi=0; loopi<99; loopi++){
						val = oIni.IniReadValue("SYSTEM" + Convert.ToString(iCounter),"SystemDirectory");
						if(val!=""){
							if(!System.IO.Directory.Exists(val + "\\")){
								return "Invalid path in System Configuration file.";
							}
							else{
								iCounter = iCounter + 1;
							}
						}
						else{
							break;
						}
					}
				}
				iTotalSystem = iCounter;
				// Creates each working folder under the program's base folder only if it is
				// missing, so repeat runs keep existing content.
				if(!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\TEMP\\")) System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\TEMP\\");
            	if(!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\PATCH_TEMP\\")) System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\PATCH_TEMP\\");
				if(!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\BACKUP\\")) System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\BACKUP\\");
				if(!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\SYSTEM_BACKUP\\")) System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\SYSTEM_BACKUP\\");
				if(!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\XML\\")) System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\XML\\");
				if(!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\DownloadCode\\")) System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\DownloadCode\\");
				if (!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Log\\")) System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\Log\\");
				return "";
			}
		}

		/// <summary>
		/// Builds one grid row per INI system section that has a Name. A section with a
		/// SystemDirectory but no Name is counted but not listed. It adds columns to dtSystem and
		/// adds that table to dsCheckSys, so it can run only once per form.
		/// </summary>
		private void ListSystem(){
			this.dsCheckSys.Clear();
			this.dtSystem.Columns.Add("Name", typeof(string));
			this.dtSystem.Columns.Add("SYSID", typeof(string));
			this.dtSystem.Columns.Add("Based", typeof(string));
			this.dtSystem.Columns.Add("Reg", typeof(bool));
			// WinSysNo is the section number: 0 for "SYSTEM" and n for "SYSTEMn".
			this.dtSystem.Columns.Add("WinSysNo", typeof(int));
			SelfUpdater.Ini.IniFile oIni = new SelfUpdater.Ini.IniFile(CDINI_Path);
			string sSystemName, sSystemID;
			bool bReg;
			int iSystemNo = 0;
			//set as win
			string sBased, sVal;
			sVal = oIni.IniReadValue("SYSTEM","SystemDirectory");
			if(sVal!=""){
				SysRequireReg = false;
				sBased = "WIN";

				sSystemName = oIni.IniReadValue("SYSTEM","Name");
				sSystemID = oIni.IniReadValue("SYSTEM","ID");
				if(oIni.IniReadValue("SYSTEM","Register")=="1"){
					SysRequireReg = true;
				}
				// A section with a TableDirectory is marked "DOS"; otherwise it stays "WIN".
				if(oIni.IniReadValue("SYSTEM","TableDirectory")!=""){
					sBased = "DOS";
				}
				if(sSystemName!=""){
					DataRow dr = this.dtSystem.NewRow();
					dr["WinSysNo"] = iSystemNo ;
					dr["Name"] = sSystemName;
					dr["SYSID"] = sSystemID;
					dr["Based"] = sBased;
					dr["Reg"] = SysRequireReg;
					this.dtSystem.Rows.Add(dr);
				}
				iSystemNo = iSystemNo + 1;
				// Runs iTotalSystem + 1 times, from SYSTEM1 onward. With iTotalSystem 3 it reads
				// SYSTEM1 to SYSTEM4, and SYSTEM4, having no Name, adds no row.
				for(int loopi=0;loopi<=(iTotalSystem);loopi++){
					sVal = oIni.IniReadValue("SYSTEM" + Convert.ToString(iSystemNo),"SystemDirectory");
					// Reset for every section so one section's Register or TableDirectory does not
					// carry into the next.
					SysRequireReg = false;
					sBased = "WIN";
					sSystemName = oIni.IniReadValue("SYSTEM" + Convert.ToString(iSystemNo),"Name");
					sSystemID = oIni.IniReadValue("SYSTEM" + Convert.ToString(iSystemNo),"ID");
					if(oIni.IniReadValue("SYSTEM" + Convert.ToString(iSystemNo),"Register")=="1"){
						SysRequireReg = true;
					}
					if(oIni.IniReadValue("SYSTEM" + Convert.ToString(iSystemNo),"TableDirectory")!=""){
						sBased = "DOS";
					}
					if(sSystemName!=""){
						DataRow dr = this.dtSystem.NewRow();
						dr["WinSysNo"] = iSystemNo ;
						dr["Name"] = sSystemName;
						dr["SYSID"] = sSystemID;
						dr["Based"] = sBased;
						dr["Reg"] = SysRequireReg;
						this.dtSystem.Rows.Add(dr);
					}
						iSystemNo = iSystemNo + 1;
				
				}//end for
			}
			this.dsCheckSys.Tables.Add(dtSystem);
			this.ugSystem.DataSource = dsCheckSys;
			this.ugSystem.DataBind();
		}

		/// <summary>
		/// The relative "DownloadCode" path resolves against the current directory, which the
		/// form's load handler set to the startup folder.
		/// </summary>
		private void CreateDownCodeDir(){
			if (!System.IO.Directory.Exists("DownloadCode"))System.IO.Directory.CreateDirectory ("DownloadCode");
			downDir =System.AppDomain.CurrentDomain.BaseDirectory + @"\";
			downCodeDir = downDir + @"DownloadCode\";
		}
		private void EnableControlButton(bool bVisible){
			btnBack.Visible = bVisible;
		}

		/// <summary>
		/// Returns "" when no option is checked, and CheckOptionVal then does nothing. If more than
		/// one were checked, the last test would win.
		/// </summary>
		private string SelectOption(){
			string sType="";
			if (rdUpdateCode.Checked==true)sType="UPDATECODE";
			if (rdViewVersion.Checked==true)sType="VIEWVERSION";
			if (rdSystemUpdate.Checked==true)sType="SYSTEMUPDATE";
			return sType;
		}

        private string SelectSystem()
        {
            // Reads the SYSID cell (index 1, after Name) of the first selected row; at least one
            // row must be selected.
            return ugSystem.Selected.Rows[0].Cells[1].Text;
        }
		private void SetComboList(string sFileName){
			System.Data.DataSet dsSystem = new DataSet();
			dsSystem.ReadXml(sFileName,XmlReadMode.ReadSchema);
		}

		/// <summary>
		/// Only "SYSTEMUPDATE" moves the wizard to the next tab, and only when CheckINI returns
		/// true.
		/// </summary>
		private void CheckOptionVal(){
			switch(SelectOption()){
				case "UPDATECODE":
                    InsertActivityLog("Update Standard Code Table");
					break;
				case "SYSTEMUPDATE":
                    InsertActivityLog("Update System DLL");
                    if (CheckINI())
                    {
                        btnNext.Text = "Next >";
                        uTab.Tabs[1].Selected = true;
                        EnableControlButton(true);
                    }
                    else
                    {
                        MessageBox.Show("'CD.ini' is missing. Update abort.", sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;
				case "VIEWVERSION":
					ShowVersion();
					break;
			}
		}

        /// <summary>
        /// Reads cells by position, matching the column order ListSystem gives dtSystem: Name,
        /// SYSID, Based, Reg, WinSysNo. At least one grid row must be selected. WinSystemNo changes
        /// only for WIN systems, so a DOS selection keeps the earlier value.
        /// </summary>
        private void CheckSystemVal()
        {
            SystemID = ugSystem.Selected.Rows[0].Cells[1].Text;
            SysBased = ugSystem.Selected.Rows[0].Cells[2].Text;
            SysRequireReg = Convert.ToBoolean(ugSystem.Selected.Rows[0].Cells[3].Value);
            if (SysBased == "WIN") { WinSystemNo = ugSystem.Selected.Rows[0].Cells[4].Text; }
            btnNext.Text = "Next >";
            uTab.Tabs[0].Selected = true;
            EnableControlButton(true);
        }

        private void CheckEMSVal()
        {
            SystemID = "EMS";
            btnNext.Text = "Next >";
        }


        private void chkAll_CheckedChanged(object sender, System.EventArgs e){
			if (chkAll.Checked==true){
				// Sets the "chkbox" cell of every grid row to the new state of chkAll.
				foreach(Infragistics.Win.UltraWinGrid.UltraGridRow row1 in ugGrid.Rows){
					row1.Cells["chkbox"].Value = true;
				}
			}else{
				foreach(Infragistics.Win.UltraWinGrid.UltraGridRow row1 in ugGrid.Rows){
					row1.Cells["chkbox"].Value = false;
				}
			}
		}
		
		#region *** Function: Init controls ***
		/// <summary>
		/// Looks only at direct children of ctrl, and matches the exact type name, so a control
		/// derived from CheckBox is left unchanged.
		/// </summary>
		private void InitControlVal(Control ctrl, bool bChecked){
			foreach(Control ctrldata in ctrl.Controls){
				if (ctrldata.GetType().ToString().Equals("System.Windows.Forms.CheckBox")) ((System.Windows.Forms.CheckBox) ctrldata).Checked=bChecked;
			}
		}
		#endregion
		#region *** Function:Checklist count ***
		private int CalCheckList(){
			int iCount = 0;
			foreach(Infragistics.Win.UltraWinGrid.UltraGridRow row1 in ugGrid.Rows){
				// A cell value counts only when it equals boolean true; any other value is not
				// counted.
				if (row1.Cells["chkbox"].Value.Equals(true)) iCount = iCount + 1;
			}
			return iCount;
		}
		#endregion

		#region *** ARRAY: Checklist ***
		/// <summary>
		/// The array is sized by CalCheckList and filled in grid row order with the trimmed
		/// "dllname" of each checked row, so the two methods must see the same checked rows.
		/// </summary>
		private string[] ArrayCheckList(){
			string[]  arrDllName = new string[CalCheckList()];
			int iCount = 0;
			foreach(Infragistics.Win.UltraWinGrid.UltraGridRow row1 in ugGrid.Rows){
				if (row1.Cells["chkbox"].Value.Equals(true)){
					arrDllName[iCount] = row1.Cells["dllname"].Value.ToString().Trim();
					iCount = iCount + 1;
				}
			}
			return arrDllName;
		}
		#endregion
		private void SetFinishPage(){
			Close();
		}
		#region *** Control forms ***
		private void EnableControlDownload(bool bVisible){
			btnStop.Visible = bVisible;
			pBar.Visible = bVisible;
		}
		#endregion
		#region *** Check User Selection ***
		private bool CheckSelection(){
			if(this.CalCheckList()==0){
				MessageBox.Show("No selection have been made.\nPlease select record to download.",sApplicationName,MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			return true;
		}
		#endregion

		#region *** Updater ***
		/// <summary>
		/// Must run before UpdateSystemXmlFile. Calling it twice would throw, because the columns
		/// already exist and a DataTable can belong to only one DataSet.
		/// </summary>
		private void CreateDtUpdate(){
			this.dsUpdate.Clear();


			dtUpdate.Columns.Add("systemid",typeof(string));
			dtUpdate.Columns.Add("tablename",typeof(string));
			dtUpdate.Columns.Add("tabledesc",typeof(string));
			dtUpdate.Columns.Add("last_update",typeof(DateTime));

			dsUpdate.Tables.Add(dtUpdate);
		}
		#region *** UpdateSystemXmlFile ***
		/// <summary>
		/// Adds a trimmed copy of each row of ddt to dtUpdate, then writes only the CODEUPDATE
		/// table with its schema to SystemID + ".XML". LoadGridVersion later reads that same file.
		/// A last_update that is not a date makes the conversion throw before anything is written.
		/// </summary>
		private void UpdateSystemXmlFile(DataTable ddt){

			foreach(DataRow drcom in ddt.Rows){
				DataRow dr = dtUpdate.NewRow();
					dr["systemid"] = drcom["systemid"].ToString().Trim();
					dr["tablename"] = drcom["tablename"].ToString().Trim();
					dr["tabledesc"] = drcom["tabledesc"].ToString().Trim();
					dr["last_update"] = Convert.ToDateTime(drcom["last_update"]);
				dtUpdate.Rows.Add(dr);
			}
			SystemXMLFileName = SystemID + ".XML";
			dsUpdate.Tables["CODEUPDATE"].WriteXml(SystemXMLFileName,XmlWriteMode.WriteSchema);
		}
		#endregion
		#region *** Create datatable to record file download***
		/// <summary>
		/// Clears all tables in dsUpdate and then gives dtSelfUpdater its columns; like
		/// CreateDtUpdate, it can run only once.
		/// </summary>
		private void CreateDtSelfUpdater(){
			dsUpdate.Clear();
			dtSelfUpdater.Columns.Add("systemid",typeof(string));
			dtSelfUpdater.Columns.Add("dllname",typeof(string));
			dtSelfUpdater.Columns.Add("datemodify",typeof(DateTime));
			dtSelfUpdater.Columns.Add("major",typeof(int));
			dtSelfUpdater.Columns.Add("minor",typeof(int));
			dtSelfUpdater.Columns.Add("build",typeof(int));
			dtSelfUpdater.Columns.Add("revision",typeof(int));

			dsUpdate.Tables.Add(dtSelfUpdater);
		}
		#endregion
		#region *** UpdateAssemblies ***
		/// <summary>
		/// Rows with an empty systemid are skipped. A row whose Status is "Downloaded" stores the
		/// server values (ServerLastUpdate and the s-prefixed version parts); any other row stores
		/// its local datemodify and version parts. A version part that is not an integer throws.
		/// </summary>
		private void UpdateAssemblies(DataTable ddt){

			foreach(DataRow drcom in ddt.Rows){
				DataRow dr = dtSelfUpdater.NewRow();
				if (drcom["systemid"].ToString().Trim() != "")
				{
					if (drcom["Status"].ToString() == "Downloaded")
					{
						dr["systemid"] = drcom["systemid"].ToString().Trim();
						dr["dllname"] = drcom["dllname"].ToString().Trim();
						dr["datemodify"] = Convert.ToDateTime(drcom["ServerLastUpdate"]);
						dr["major"] = Convert.ToInt32(drcom["smajor"].ToString().Trim());
						dr["minor"] = Convert.ToInt32(drcom["sminor"].ToString().Trim());
						dr["build"] = Convert.ToInt32(drcom["sbuild"].ToString().Trim());
						dr["revision"] = Convert.ToInt32(drcom["srevision"].ToString().Trim());
                    
					}
					else
					{
						dr["systemid"] = drcom["systemid"].ToString().Trim();
						dr["dllname"] = drcom["dllname"].ToString().Trim();
						dr["datemodify"] = Convert.ToDateTime(drcom["datemodify"]);
						dr["major"] =Convert.ToInt32(drcom["major"].ToString().Trim());
						dr["minor"] =Convert.ToInt32(drcom["minor"].ToString().Trim());
						dr["build"] =Convert.ToInt32(drcom["build"].ToString().Trim());
						dr["revision"] =Convert.ToInt32(drcom["revision"].ToString().Trim());

					}
	               
					dtSelfUpdater.Rows.Add(dr);
                
				}
			}
            
			// Writes only the SYSTEMDLL table, with schema, to a file named after SystemID.
			dsUpdate.Tables["SYSTEMDLL"].WriteXml(SystemID + ".xml",XmlWriteMode.WriteSchema);

		}
		#endregion
		#endregion

		private void btnSetting_Click(object sender, System.EventArgs e){
		}

		private void ShowVersion(){
			this.uTab.Tabs[2].Selected = true;
				this.chkAll.Visible = false;
				LoadGridDllTemp();
			EnableControlButton(false);
			this.btnStop.Visible = false;
			this.btnNext.Text = "< Back";
		}
#region *** For View Version ***

		/// <summary>
		/// Lists each CODEUPDATE record whose XML file in foldername, or in any subfolder, has a
		/// date no later than the record's last_update. Any exception is shown in a message box
		/// instead of being thrown.
		/// </summary>
		private void LoadGridVersion(string foldername){
			try{
				ArrayList tmpArrList = new ArrayList();
				CheckFileInFolder(foldername,ref tmpArrList);
				string xmlTableName="";

				// Removes the old table first, so ReadXml does not merge the file into rows left
				// from an earlier run.
				if (this.dsCodeUpdate.Tables.Contains("CODEUPDATE")) this.dsCodeUpdate.Tables.Remove("CODEUPDATE");
				SystemXMLFileName = SystemID + ".XML";
				dsCodeUpdate.ReadXml(SystemXMLFileName,XmlReadMode.Auto);

				if(dsCodeUpdate.Tables.Count > 0){
					this.dtGrid.Clear();
					// The columns are added only the first time, so later calls reuse dtGrid after
					// clearing it.
					if(!this.dtGrid.Columns.Contains("tablename")){
						this.dtGrid.Columns.Add("tablename",typeof(string));
						this.dtGrid.Columns.Add("tabledesc",typeof(string));
						this.dtGrid.Columns.Add("fileversion",typeof(DateTime));
						this.dtGrid.Columns.Add("dbversion",typeof(DateTime));
						this.dtGrid.Columns.Add("filename",typeof(string));
						this.dtGrid.Columns.Add("Status",typeof(string));
					}
					foreach(DataRow drcom in dsCodeUpdate.Tables["CODEUPDATE"].Rows){
						// tmpArrList holds pairs: file name at even indexes and its date at the
						// next index, so i + 1 is the date of the name that matched. A file
						// written on the same day as last_update, or earlier, is listed; a later
						// file is not.
						for(int i=0;i<tmpArrList.Count;i++){
							xmlTableName = drcom["tablename"].ToString().Trim() + ".xml";
							if(tmpArrList[i].ToString().Trim() == xmlTableName){
								if(Convert.ToDateTime(tmpArrList[i + 1]) <= Convert.ToDateTime(drcom["last_update"])){
									DataRow row=this.dtGrid.NewRow();
									row["tablename"]=drcom["tablename"];
									row["tabledesc"]=drcom["tabledesc"];
									row["filename"]=xmlTableName;
									row["fileversion"]=Convert.ToDateTime(tmpArrList[i + 1]);
									row["dbversion"]=drcom["last_update"];
									this.dtGrid.Rows.Add(row);
								}
							}
						}
					}
					BindGridData(this.dtGrid);
				}
			}
			catch(Exception ex){
				MessageBox.Show(ex.Message + ex.Source,sApplicationName,MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void CheckFileInFolder(string sFolderName,ref ArrayList arrList){
			string filter="*.xml";
			System.IO.DirectoryInfo di=new System.IO.DirectoryInfo(sFolderName);

			this.GetFiles(di,filter,ref arrList);//0=filename 1=lastupdatetime

			System.Data.DataTable oDT=new DataTable();
			oDT.Columns.Add("path");
			oDT.Columns.Add("last_update");
			System.Data.DataRow oDR=null;
			int count=0;

			for(int i=0;i<arrList.Count;i++){
				if(count!=(arrList.Count/2)){
					oDR=oDT.NewRow();
					oDR["path"]=arrList[count+i].ToString();
					oDR["last_update"]=arrList[count+i+1].ToString();
					oDT.Rows.Add(oDR);
					count=count+1;
				}
			}
		}
		/// <summary>
		/// Walks the folder tree depth-first and appends two entries per matching file: its bare
		/// name, then its last write date as a long date string with no time. Names are stored
		/// without paths, so files with the same name in different folders appear more than once.
		/// </summary>
		private void GetFiles(DirectoryInfo di,string searchPattern,ref ArrayList MyFiles){
			FileInfo tmpFi=null;
			DirectoryInfo dir=null;
			FileInfo[] fi=di.GetFiles(searchPattern);
			for(int i=0;i<fi.Length;i++){
				tmpFi=fi[i];
				MyFiles.Add(tmpFi.Name);
				MyFiles.Add(tmpFi.LastWriteTime.ToLongDateString());
			}
			DirectoryInfo[] subdirs=di.GetDirectories();
			for(int i=0;i<subdirs.Length;i++){
				dir=subdirs[i];
				this.GetFiles(dir,searchPattern,ref MyFiles);
			}
		}

#endregion
	}
}
