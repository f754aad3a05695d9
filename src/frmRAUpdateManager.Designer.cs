// The designer part of frmRAUpdateManager: its controls and the wiring of their handlers.
namespace SelfUpdater
{
	partial class frmRAUpdateManager
	{
		private Infragistics.Win.UltraWinTabControl.UltraTabControl uTab;
		private System.Windows.Forms.RadioButton rdUpdateCode;
		private System.Windows.Forms.RadioButton rdViewVersion;
		private System.Windows.Forms.RadioButton rdSystemUpdate;
		private System.Windows.Forms.CheckBox chkRetrieve;
		private System.Windows.Forms.CheckBox chkForceUpdate;
		private Infragistics.Win.UltraWinGrid.UltraGrid ugListing;
		private Infragistics.Win.UltraWinGrid.UltraGrid ugGrid;
		private System.Windows.Forms.CheckBox chkAll;
		private System.Windows.Forms.Label lbWait;
		private Infragistics.Win.UltraWinGrid.UltraGrid ugSystem;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.ProgressBar pBar;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Label lblUpdateMsg;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.NotifyIcon notifyIcon2;
		private System.Windows.Forms.Timer check_timer;
		private Infragistics.Win.Misc.UltraDesktopAlert ultraDesktopAlert1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.uTab = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			this.rdUpdateCode = new System.Windows.Forms.RadioButton();
			this.rdViewVersion = new System.Windows.Forms.RadioButton();
			this.rdSystemUpdate = new System.Windows.Forms.RadioButton();
			this.chkRetrieve = new System.Windows.Forms.CheckBox();
			this.chkForceUpdate = new System.Windows.Forms.CheckBox();
			this.ugListing = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.ugGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.chkAll = new System.Windows.Forms.CheckBox();
			this.lbWait = new System.Windows.Forms.Label();
			this.ugSystem = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnStop = new System.Windows.Forms.Button();
			this.pBar = new System.Windows.Forms.ProgressBar();
			this.lblStatus = new System.Windows.Forms.Label();
			this.lblUpdateMsg = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.notifyIcon2 = new System.Windows.Forms.NotifyIcon(this.components);
			this.check_timer = new System.Windows.Forms.Timer(this.components);
			this.ultraDesktopAlert1 = new Infragistics.Win.Misc.UltraDesktopAlert(this.components);
			this.SuspendLayout();
			//
			// uTab: 0 options, 1 system update, 2 update list, 3 code update, 4 systems
			//
			this.uTab.Location = new System.Drawing.Point(8, 8);
			this.uTab.Name = "uTab";
			this.uTab.Size = new System.Drawing.Size(576, 330);
			this.uTab.TabIndex = 0;
			Infragistics.Win.UltraWinTabControl.UltraTab tabOptions = this.uTab.Tabs.Add("Options", "Options");
			Infragistics.Win.UltraWinTabControl.UltraTab tabSystemUpdate = this.uTab.Tabs.Add("SystemUpdate", "System Update");
			Infragistics.Win.UltraWinTabControl.UltraTab tabUpdateList = this.uTab.Tabs.Add("UpdateList", "Update List");
			Infragistics.Win.UltraWinTabControl.UltraTab tabCodeUpdate = this.uTab.Tabs.Add("CodeUpdate", "Code Update");
			Infragistics.Win.UltraWinTabControl.UltraTab tabSystems = this.uTab.Tabs.Add("Systems", "Systems");
			this.uTab.SelectedTabChanging += new Infragistics.Win.UltraWinTabControl.SelectedTabChangingEventHandler(this.uTab_SelectedTabChanging);
			this.uTab.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.uTab_SelectedTabChanged);
			//
			// tab 0: options
			//
			this.rdUpdateCode.Location = new System.Drawing.Point(40, 40);
			this.rdUpdateCode.Name = "rdUpdateCode";
			this.rdUpdateCode.Size = new System.Drawing.Size(300, 24);
			this.rdUpdateCode.Text = "Update Standard Code Table";
			this.rdViewVersion.Location = new System.Drawing.Point(40, 72);
			this.rdViewVersion.Name = "rdViewVersion";
			this.rdViewVersion.Size = new System.Drawing.Size(300, 24);
			this.rdViewVersion.Text = "View Version";
			this.rdSystemUpdate.Location = new System.Drawing.Point(40, 104);
			this.rdSystemUpdate.Name = "rdSystemUpdate";
			this.rdSystemUpdate.Size = new System.Drawing.Size(300, 24);
			this.rdSystemUpdate.Text = "System Update";
			tabOptions.TabPage.Controls.Add(this.rdUpdateCode);
			tabOptions.TabPage.Controls.Add(this.rdViewVersion);
			tabOptions.TabPage.Controls.Add(this.rdSystemUpdate);
			//
			// tab 1: system update
			//
			this.chkRetrieve.Checked = true;
			this.chkRetrieve.Location = new System.Drawing.Point(16, 12);
			this.chkRetrieve.Name = "chkRetrieve";
			this.chkRetrieve.Size = new System.Drawing.Size(200, 24);
			this.chkRetrieve.Text = "Retrieve from server";
			this.chkForceUpdate.Location = new System.Drawing.Point(240, 12);
			this.chkForceUpdate.Name = "chkForceUpdate";
			this.chkForceUpdate.Size = new System.Drawing.Size(200, 24);
			this.chkForceUpdate.Text = "Force update";
			this.ugListing.Location = new System.Drawing.Point(16, 44);
			this.ugListing.Name = "ugListing";
			this.ugListing.Size = new System.Drawing.Size(536, 240);
			this.ugListing.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugListing_InitializeLayout);
			tabSystemUpdate.TabPage.Controls.Add(this.chkRetrieve);
			tabSystemUpdate.TabPage.Controls.Add(this.chkForceUpdate);
			tabSystemUpdate.TabPage.Controls.Add(this.ugListing);
			//
			// tab 2: update list
			//
			this.chkAll.Location = new System.Drawing.Point(16, 12);
			this.chkAll.Name = "chkAll";
			this.chkAll.Size = new System.Drawing.Size(200, 24);
			this.chkAll.Text = "Select All";
			this.chkAll.CheckedChanged += new System.EventHandler(this.chkAll_CheckedChanged);
			this.ugGrid.Location = new System.Drawing.Point(16, 44);
			this.ugGrid.Name = "ugGrid";
			this.ugGrid.Size = new System.Drawing.Size(536, 240);
			this.ugGrid.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugGrid_InitializeLayout);
			tabUpdateList.TabPage.Controls.Add(this.chkAll);
			tabUpdateList.TabPage.Controls.Add(this.ugGrid);
			//
			// tab 3: code update
			//
			this.lbWait.Location = new System.Drawing.Point(16, 12);
			this.lbWait.Name = "lbWait";
			this.lbWait.Size = new System.Drawing.Size(300, 24);
			this.lbWait.Text = "Please wait, updating ...";
			this.lbWait.Visible = false;
			tabCodeUpdate.TabPage.Controls.Add(this.lbWait);
			//
			// tab 4: systems
			//
			this.ugSystem.Location = new System.Drawing.Point(16, 12);
			this.ugSystem.Name = "ugSystem";
			this.ugSystem.Size = new System.Drawing.Size(536, 272);
			this.ugSystem.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugSystem_InitializeLayout);
			tabSystems.TabPage.Controls.Add(this.ugSystem);
			//
			// below the tabs
			//
			this.lblStatus.Location = new System.Drawing.Point(8, 344);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(300, 20);
			this.lblUpdateMsg.Location = new System.Drawing.Point(8, 366);
			this.lblUpdateMsg.Name = "lblUpdateMsg";
			this.lblUpdateMsg.Size = new System.Drawing.Size(300, 20);
			this.lblUpdateMsg.Visible = false;
			this.pBar.Location = new System.Drawing.Point(316, 344);
			this.pBar.Name = "pBar";
			this.pBar.Size = new System.Drawing.Size(268, 20);
			this.pBar.Visible = false;
			this.lblVersion.Location = new System.Drawing.Point(8, 398);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(180, 20);
			this.btnBack.Location = new System.Drawing.Point(196, 394);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(90, 26);
			this.btnBack.Text = "< Back";
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			this.btnNext.Location = new System.Drawing.Point(292, 394);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(90, 26);
			this.btnNext.Text = "Next >";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			this.btnCancel.Location = new System.Drawing.Point(388, 394);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(90, 26);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.btnStop.Location = new System.Drawing.Point(484, 394);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(90, 26);
			this.btnStop.Text = "Stop";
			this.btnStop.Visible = false;
			//
			// notifyIcon2, check_timer, ultraDesktopAlert1
			//
			this.notifyIcon2.Text = "RA Update Manager";
			this.notifyIcon2.Visible = true;
			this.notifyIcon2.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon2_MouseDoubleClick_1);
			this.check_timer.Enabled = true;
			this.check_timer.Interval = 600000;
			this.check_timer.Tick += new System.EventHandler(this.check_timer_Tick);
			this.ultraDesktopAlert1.DesktopAlertLinkClicked += new Infragistics.Win.Misc.DesktopAlertLinkClickedEventHandler(this.ultraDesktopAlert1_DesktopAlertLinkClicked);
			//
			// frmRAUpdateManager
			//
			this.ClientSize = new System.Drawing.Size(592, 430);
			this.Controls.Add(this.uTab);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.lblUpdateMsg);
			this.Controls.Add(this.pBar);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnStop);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmRAUpdateManager";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "RA Update Manager";
			this.Load += new System.EventHandler(this.frmRAUpdateManager_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmRAUpdateManager_FormClosing);
			this.ResumeLayout(false);
		}
	}
}
