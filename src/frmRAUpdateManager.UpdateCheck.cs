/*
 * Lays out and fills the update manager's grid for several modes and merges server-side update
 * data into locally loaded XML before the grid is bound. ugGrid_InitializeLayout asks
 * SelectOption() for the current mode and builds column groups, captions, widths and date formats
 * to suit the columns that mode's table carries, adding a leading check-box column through
 * CreateColumnChkBox. CallWebService and BindDsDataCodeUpdate load the local CODEUPDATE table and
 * copy each server table date onto it. WSCheckAssemblies and BindDsDataAssemblies do the same for
 * SYSTEMDLL assembly versions, adding server-only assemblies as new rows. UpdateNewDll then runs
 * the replace steps against that merged SYSTEMDLL table.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Security.Principal;
using System.IO;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Shared;

namespace SelfUpdater
{
    public partial class frmRAUpdateManager : System.Windows.Forms.Form
    {
        /// <summary>
        /// Runs when the grid's layout is initialised for a newly bound table; the common styling
        /// comes first, then one branch per SelectOption() value picks columns that must exist in
        /// that mode's table, since indexing a missing column key fails.
        /// </summary>
        private void ugGrid_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
        {
            ugGrid.DisplayLayout.AutoFitColumns = true;

            ugGrid.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.None;
            ugGrid.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.None;
            ugGrid.DisplayLayout.Override.RowAlternateAppearance.BackColor = Color.WhiteSmoke;
            ugGrid.DisplayLayout.Appearance.BackColor = Color.White;
            ugGrid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            ugGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            ugGrid.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.None;
            ugGrid.DisplayLayout.Override.BorderStyleRowSelector = UIElementBorderStyle.None;
            ugGrid.DisplayLayout.Override.RowSizing = RowSizing.Free;
            ugGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;

            Infragistics.Win.UltraWinGrid.UltraGridBand band;
            // SelectOption() is evaluated again for each test; a value matching none of the four
            // cases leaves the grid with only the common styling above.
            if (SelectOption().Equals("UPDATECODE"))
            {
                // With chkRetrieve checked, the Last Update group pairs the local date with the
                // host's ServerLastUpdate, which BindDsDataCodeUpdate adds to the table.
                if (chkRetrieve.Checked)
                {
                    band = e.Layout.Bands[0];
                    band.Groups.Clear();
                    band.Groups.Add("Chkbox");
                    band.Groups.Add("Tablename");
                    band.Groups.Add("LastUpdate");
                    band.Groups.Add("Status");
                    band.Groups["Chkbox"].Header.Caption = "";
                    band.Groups["Tablename"].Header.Caption = "";
                    band.Groups["LastUpdate"].Header.Caption = "Last Update";
                    band.Groups["Status"].Header.Caption = "";

                    band.Groups["Tablename"].Columns.Add(band.Columns["tabledesc"]);
                    band.Groups["LastUpdate"].Columns.Add(band.Columns["last_update"]);
                    band.Groups["LastUpdate"].Columns.Add(band.Columns["ServerLastUpdate"]);
                    band.Groups["Status"].Columns.Add(band.Columns["Status"]);

                    // The id columns stay in the table for matching and updating but are hidden
                    // from the user.
                    e.Layout.Bands[0].Columns["systemid"].Hidden = true;
                    e.Layout.Bands[0].Columns["tablename"].Hidden = true;

                    e.Layout.Bands[0].Columns["tabledesc"].Header.Caption = "Table Name";
                    e.Layout.Bands[0].Columns["last_update"].Header.Caption = "Local";
                    e.Layout.Bands[0].Columns["ServerLastUpdate"].Header.Caption = "Host";
                    e.Layout.Bands[0].Columns["Status"].Header.Caption = "Status";

                    e.Layout.Bands[0].Columns["tabledesc"].Width = 160;
                    e.Layout.Bands[0].Columns["last_update"].Width = 100;
                    // Both date columns use a two-digit day, abbreviated month name and four-digit
                    // year so local and host dates line up for comparison.
                    e.Layout.Bands[0].Columns["last_update"].Format = "dd/MMM/yyyy";
                    ugGrid.DisplayLayout.Bands[0].Columns["last_update"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                    e.Layout.Bands[0].Columns["ServerLastUpdate"].Width = 100;
                    e.Layout.Bands[0].Columns["ServerLastUpdate"].Format = "dd/MMM/yyyy";
                    ugGrid.DisplayLayout.Bands[0].Columns["ServerLastUpdate"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                    e.Layout.Bands[0].Columns["Status"].Width = 110;

                    // Called after the groups exist so the check-box column can be placed into the
                    // Chkbox group.
                    CreateColumnChkBox(e, band);
                }
                    
                else
                {
                    // Without chkRetrieve the comparison is between the local database date and
                    // the date of the local file, so the bound table must carry a FileDateTime
                    // column instead of ServerLastUpdate.
                    band = e.Layout.Bands[0];
                    band.Groups.Clear();
                    band.Groups.Add("Chkbox");
                    band.Groups.Add("Tablename");
                    band.Groups.Add("LastUpdate");
                    band.Groups.Add("Status");
                    band.Groups["Chkbox"].Header.Caption = "";
                    band.Groups["Tablename"].Header.Caption = "";
                    band.Groups["LastUpdate"].Header.Caption = "Last Update";
                    band.Groups["Status"].Header.Caption = "";

                    band.Groups["Tablename"].Columns.Add(band.Columns["tabledesc"]);
                    band.Groups["LastUpdate"].Columns.Add(band.Columns["last_update"]);
                    band.Groups["LastUpdate"].Columns.Add(band.Columns["FileDateTime"]);
                    band.Groups["Status"].Columns.Add(band.Columns["Status"]);

                    e.Layout.Bands[0].Columns["systemid"].Hidden = true;
                    e.Layout.Bands[0].Columns["tablename"].Hidden = true;

                    e.Layout.Bands[0].Columns["tabledesc"].Header.Caption = "Table Name";
                    e.Layout.Bands[0].Columns["last_update"].Header.Caption = "Local Database";
                    e.Layout.Bands[0].Columns["FileDateTime"].Header.Caption = "Local File";
                    e.Layout.Bands[0].Columns["Status"].Header.Caption = "Status";

                    e.Layout.Bands[0].Columns["tabledesc"].Width = 160;
                    e.Layout.Bands[0].Columns["last_update"].Width = 100;
                    e.Layout.Bands[0].Columns["last_update"].Format = "dd/MMM/yyyy";
                    ugGrid.DisplayLayout.Bands[0].Columns["last_update"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                    e.Layout.Bands[0].Columns["FileDateTime"].Width = 100;
                    e.Layout.Bands[0].Columns["FileDateTime"].Format = "dd/MMM/yyyy";
                    ugGrid.DisplayLayout.Bands[0].Columns["FileDateTime"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                    e.Layout.Bands[0].Columns["Status"].Width = 110;

                    CreateColumnChkBox(e, band);
                    
                }
            }
            else if (SelectOption().Equals(""))
            {
                // The empty-string mode shows assemblies by dllname and datemodify against the
                // host date, using the same four-group shape as the code update view.
                band = e.Layout.Bands[0];
                band.Groups.Clear();
                band.Groups.Add("Chkbox");
                band.Groups.Add("Tablename");
                band.Groups.Add("LastUpdate");
                band.Groups.Add("Status");
                band.Groups["Chkbox"].Header.Caption = "";
                band.Groups["Tablename"].Header.Caption = "";
                band.Groups["LastUpdate"].Header.Caption = "Last Update";
                band.Groups["Status"].Header.Caption = "";

                band.Groups["Tablename"].Columns.Add(band.Columns["dllname"]);
                band.Groups["LastUpdate"].Columns.Add(band.Columns["datemodify"]);
                band.Groups["LastUpdate"].Columns.Add(band.Columns["ServerLastUpdate"]);
                band.Groups["Status"].Columns.Add(band.Columns["Status"]);

                e.Layout.Bands[0].Columns["dllname"].Header.Caption = "Dll Name";
                e.Layout.Bands[0].Columns["datemodify"].Header.Caption = "Local";
                e.Layout.Bands[0].Columns["ServerLastUpdate"].Header.Caption = "Host";
                e.Layout.Bands[0].Columns["Status"].Header.Caption = "Status";

                e.Layout.Bands[0].Columns["dllname"].Width = 160;
                e.Layout.Bands[0].Columns["datemodify"].Width = 100;
                e.Layout.Bands[0].Columns["datemodify"].Format = "dd/MMM/yyyy";
                ugGrid.DisplayLayout.Bands[0].Columns["datemodify"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                e.Layout.Bands[0].Columns["ServerLastUpdate"].Width = 100;
                e.Layout.Bands[0].Columns["ServerLastUpdate"].Format = "dd/MMM/yyyy";
                ugGrid.DisplayLayout.Bands[0].Columns["ServerLastUpdate"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                e.Layout.Bands[0].Columns["Status"].Width = 110;
                CreateColumnChkBox(e, band);
            }
            else if (SelectOption().Equals("VIEWVERSION"))
            {
                // VIEWVERSION is a read-only listing: no groups, and ClearUnbound drops unbound
                // columns such as a chkbox column left from an earlier mode.
                band = e.Layout.Bands[0];
                band.Groups.Clear();
                band.Columns.ClearUnbound();
                ugGrid.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;

                // Columns are hidden both in this loop and by the key checks below; the key checks
                // also blank their captions.
                for (int i = 0; i < e.Layout.Bands[0].Columns.Band.Columns.Count; i++)
                {
                    switch (e.Layout.Bands[0].Columns[i].ToString())
                    {
                        case "ServerLastUpdate":
                        case "Path":
                            e.Layout.Bands[0].Columns[i].Hidden = true;
                            break;
                    }
                }
                if (e.Layout.Bands[0].Columns.Band.Columns.Contains("ServerLastUpdate"))
                {
                    e.Layout.Bands[0].Columns["ServerLastUpdate"].Hidden = true;
                    e.Layout.Bands[0].Columns["ServerLastUpdate"].Header.Caption = "";
                }

                if (e.Layout.Bands[0].Columns.Contains("Path"))
                {
                    e.Layout.Bands[0].Columns["Path"].Hidden = true;
                    e.Layout.Bands[0].Columns["Path"].Header.Caption = "";
                }

                // These captions assume the table carries systemid, dllname, datemodify and the
                // four version parts major, minor, build and revision.
                e.Layout.Bands[0].Columns["systemid"].Header.Caption = "System";
                e.Layout.Bands[0].Columns["dllname"].Header.Caption = "File Name";
                e.Layout.Bands[0].Columns["datemodify"].Header.Caption = "Last Update";
                e.Layout.Bands[0].Columns["major"].Header.Caption = "Major";
                e.Layout.Bands[0].Columns["minor"].Header.Caption = "Minor";
                e.Layout.Bands[0].Columns["build"].Header.Caption = "Build";
                e.Layout.Bands[0].Columns["revision"].Header.Caption = "Revision";

                e.Layout.Bands[0].Columns["systemid"].Width = 80;
                e.Layout.Bands[0].Columns["dllname"].Width = 150; 

                ugGrid.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
                // Starting at index 1 leaves the column at index 0 with whatever activation it
                // already had.
                for (int i = 1; i < ugGrid.DisplayLayout.Bands[0].Columns.Count; i++)
                {
                    ugGrid.DisplayLayout.Bands[0].Columns[i].CellActivation = Activation.NoEdit;
                }
            }
            else if (SelectOption().Equals("SYSTEMUPDATE"))
            {
                // The force flag is read here, at layout time, so it reflects the check box as it
                // stood when the grid was bound.
                bForceUpdate = chkForceUpdate.Checked;
                // With chkRetrieve checked, the Local and Server groups put the local version
                // (lmajor) and date beside the server version (major) and ServerLastUpdate.
                if (chkRetrieve.Checked)
                {
                    band = e.Layout.Bands[0];
                    band.Groups.Clear();
                    band.Groups.Add("Chkbox");
                    band.Groups.Add("Tablename");
                    band.Groups.Add("Local");
                    band.Groups.Add("Server");
                    band.Groups.Add("Status");
                    band.Groups["Chkbox"].Header.Caption = "";
                    band.Groups["Tablename"].Header.Caption = "";
                    band.Groups["Local"].Header.Caption = "Local";
                    band.Groups["Server"].Header.Caption = "Server";
                    band.Groups["Status"].Header.Caption = "";

                    band.Groups["Tablename"].Columns.Add(band.Columns["dllname"]);
                    band.Groups["Local"].Columns.Add(band.Columns["lmajor"]);
                    band.Groups["Server"].Columns.Add(band.Columns["major"]);
                    band.Groups["Local"].Columns.Add(band.Columns["datemodify"]);
                    band.Groups["Server"].Columns.Add(band.Columns["ServerLastUpdate"]);
                    band.Groups["Status"].Columns.Add(band.Columns["Status"]);

                    e.Layout.Bands[0].Columns["dllname"].Header.Caption = "Dll Name";
                    e.Layout.Bands[0].Columns["lmajor"].Header.Caption = "Version";

                    e.Layout.Bands[0].Columns["major"].Header.Caption = "Version";

                    e.Layout.Bands[0].Columns["datemodify"].Header.Caption = "Last Update";
                    e.Layout.Bands[0].Columns["ServerLastUpdate"].Header.Caption = "Last Update";
                    e.Layout.Bands[0].Columns["Status"].Header.Caption = "Status";
                    
                    e.Layout.Bands[0].Columns["dllname"].Width = 160;
                    e.Layout.Bands[0].Columns["lmajor"].Width = 100;
                    e.Layout.Bands[0].Columns["major"].Width = 100;
                    e.Layout.Bands[0].Columns["datemodify"].Width = 100;
                    e.Layout.Bands[0].Columns["datemodify"].Format = "dd/MMM/yyyy";
                    ugGrid.DisplayLayout.Bands[0].Columns["datemodify"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                    e.Layout.Bands[0].Columns["ServerLastUpdate"].Width = 100;
                    e.Layout.Bands[0].Columns["ServerLastUpdate"].Format = "dd/MMM/yyyy";
                    ugGrid.DisplayLayout.Bands[0].Columns["ServerLastUpdate"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                    e.Layout.Bands[0].Columns["Status"].Width = 110;
                    CreateColumnChkBox(e, band);
                }
                else
                {
                    // Without chkRetrieve there are no groups, so the check box is added with a
                    // null band and stays as a plain column.
                    e.Layout.Bands[0].Columns["dllname"].Header.Caption = "Dll Name";
                    e.Layout.Bands[0].Columns["major"].Header.Caption = "Version";
                    e.Layout.Bands[0].Columns["ServerLastUpdate"].Header.Caption = "Download Date";
                    e.Layout.Bands[0].Columns["dllname"].Width = 160;
                    e.Layout.Bands[0].Columns["major"].Width = 100;
                    e.Layout.Bands[0].Columns["ServerLastUpdate"].Format = "dd/MMM/yyyy";
                    ugGrid.DisplayLayout.Bands[0].Columns["ServerLastUpdate"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                    // The named argument passes null explicitly because band was never assigned on
                    // this path.
                    CreateColumnChkBox(e, band: null);

                }
            }
        }

        /// <summary>
        /// Adds the selection check box once per band, then makes it the only editable column; band
        /// may be null when no groups are in use.
        /// </summary>
        private void CreateColumnChkBox(Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e, Infragistics.Win.UltraWinGrid.UltraGridBand band)
        {
            // The existence check keeps a rebind in the same mode from inserting a second chkbox
            // column.
            if (!ugGrid.DisplayLayout.Bands[0].Columns.Exists("chkbox"))
            {
                // Inserted at position 0 so the loop below, which starts at index 1, skips it.
                e.Layout.Bands[0].Columns.Insert(0, "chkbox");
                e.Layout.Bands[0].Columns["chkbox"].DataType = typeof(bool);
                e.Layout.Bands[0].Columns["chkbox"].Width = 25;
                e.Layout.Bands[0].Columns["chkbox"].Header.Caption = "";
                e.Layout.Bands[0].Columns["chkbox"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                // New rows start ticked, so every listed item is selected until the user clears
                // it.
                e.Layout.Bands[0].Columns["chkbox"].DefaultCellValue = true;
            }
            // A column can join a group only when the band has one named Chkbox, which each
            // grouped branch above creates.
            if (band != null) band.Groups["Chkbox"].Columns.Add(band.Columns["chkbox"]);
            e.Layout.Bands[0].Columns["chkbox"].CellActivation = Activation.AllowEdit;
            // Every column after index 0 is made read-only, so only the check box can be changed
            // by the user.
            for (int i = 1; i < ugGrid.DisplayLayout.Bands[0].Columns.Count; i++)
            {
                e.Layout.Bands[0].Columns[i].CellActivation = Activation.NoEdit;
            }
            // Edit on click lets a single click toggle the check box instead of first selecting
            // the row.
            e.Layout.Override.CellClickAction = CellClickAction.Edit;
        }
        /// <summary>
        /// Loads the local code update table, asks the service for new updates, downloads the
        /// server's CODEUPDATE.xml and merges it into the grid before moving to the third tab.
        /// </summary>
        private void CallWebService()
        {
            // The local file is named after SystemID; the result is kept in SystemXMLFileName for
            // other code that needs it.
            SystemXMLFileName = SystemID + ".XML";
            dsCodeUpdate.Reset();
            // Reset clears tables from an earlier load, and constraints are relaxed so local rows
            // that break the schema's keys still load.
            dsCodeUpdate.EnforceConstraints = false;
            dsCodeUpdate.ReadXml(SystemXMLFileName, XmlReadMode.ReadSchema);

            // If the local file loaded no tables, the service is not called and the grid is not
            // rebound.
            if (dsCodeUpdate.Tables.Count > 0)
            {
                // On failure errMsg carries the service's message and the method returns before
                // switching tabs.
                if (!sc.GetNewCodeUpdate(SystemID, ref errMsg, dsOpenCD))
                {
                    MessageBox.Show(errMsg, sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                else
                {
                    string FileName = "CODEUPDATE.xml";
                    // The download must finish writing XML\CODEUPDATE.xml before the FileStream
                    // below opens it, since it is opened with FileMode.Open.
                    StartXMLHttpDownload(FileName, URLXML);
                    System.IO.FileStream fsSystem;
                    // The path is relative, so it resolves against the process's current
                    // directory; ReadWrite sharing lets the file be opened while another handle
                    // still has it open.
                    fsSystem = new System.IO.FileStream("XML\\" + FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                    // Repaints the form while the server data is read.
                    this.Refresh();
                    // The stream is closed in finally so the file is not left locked if ReadXml
                    // throws.
                    try { dsOpenCD.ReadXml(fsSystem); } finally { fsSystem.Close(); }
                    BindDsDataCodeUpdate(dsOpenCD);
                }
            }
            // Reached unless the service call fails or an exception escapes, so the third tab is
            // shown even when the local file loaded no tables.
            uTab.Tabs[2].Selected = true;
        }
        /// <summary>
        /// Copies each server table's last_update onto the matching local CODEUPDATE row as
        /// ServerLastUpdate, then binds the local table; IsComplete is set on every exit, including
        /// errors.
        /// </summary>
        private void BindDsDataCodeUpdate(DataSet ds)
        {
            try
            {
                // A server dataset without a CODEUPDATE table ends the merge at once and leaves
                // the grid as it was.
                if (!ds.Tables.Contains("CODEUPDATE"))
                {
                    IsComplete = true;
                    return;
                }
                // The two columns are added only if absent, so calling this again on the same
                // table does not fail on a duplicate column.
                if (!dsCodeUpdate.Tables["CODEUPDATE"].Columns.Contains("ServerLastUpdate"))
                    dsCodeUpdate.Tables["CODEUPDATE"].Columns.Add("ServerLastUpdate", typeof(DateTime));
                if (!dsCodeUpdate.Tables["CODEUPDATE"].Columns.Contains("Status"))
                    dsCodeUpdate.Tables["CODEUPDATE"].Columns.Add("Status", typeof(string));
               
                // Every local row is compared with every server row, so the cost grows with the
                // product of the two row counts.
                foreach (DataRow rw in dsCodeUpdate.Tables["CODEUPDATE"].Rows)
                {
                    foreach (DataRow rw2 in ds.Tables["CODEUPDATE"].Rows)
                    {
                        // Names are compared after trimming, so padded values such as "ABC " and
                        // "ABC" still match.
                        if (rw["tablename"].ToString().Trim() != rw2["tablename"].ToString().Trim())
                        {
                            continue;
                        }
                        // If several server rows share a table name, the last one read sets the
                        // date.
                        rw["ServerLastUpdate"] = rw2["last_update"];
                    }
                }
                // Binding with the CODEUPDATE mode makes the next layout pass use the table-name
                // grouping.
                BindGridData(dsCodeUpdate.Tables["CODEUPDATE"], "CODEUPDATE", true);
                IsComplete = true;
            }
            catch (Exception ex)
            {
                // The message includes the stack trace and source as well as the error text.
                MessageBox.Show(ex.Message + ex.StackTrace + ex.Source, sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                IsComplete = true;
            }
        }
        
        /// <summary>
        /// Loads the local assembly list and the server's XML\ASSEMBLIES.xml, merges them and moves
        /// to the next tab; errors show only the exception message.
        /// </summary>
        private void WSCheckAssemblies()
        {
            try
            {
                dsASEM.Reset();
                // Constraints are turned off so that local rows which break the schema's keys
                // still load; the DataSet is reset first so tables from a previous check do not
                // clash with the file's schema.
                dsASEM.EnforceConstraints = false;
                // The lowercase .xml name here and the .XML in CallWebService point to the same
                // file wherever file names are case-insensitive.
                dsASEM.ReadXml(SystemID + ".xml", XmlReadMode.ReadSchema);
                // systemid is added when the local schema lacks it, because the merge filters
                // local rows by that column.
                if (!dsASEM.Tables["SYSTEMDLL"].Columns.Contains("systemid"))
                    dsASEM.Tables["SYSTEMDLL"].Columns.Add("systemid", typeof(string));

                if (dsASEM.Tables.Count > 0)
                {
                    string FileName = "ASSEMBLIES.xml";
                    // No download happens here; ASSEMBLIES.xml must already be in the XML folder,
                    // or FileMode.Open throws and the catch shows the error.
                    System.IO.FileStream fsSystem = new System.IO.FileStream("XML\\" + FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                    try { dsOpenCont.ReadXml(fsSystem); } finally { fsSystem.Close(); }
                }
                // The tab advances only when the server listed at least one assembly; otherwise
                // the user is told there is nothing to update.
                if (dsOpenCont.Tables["SYSTEMDLL"].Rows.Count > 0)
                {
                    BindDsDataAssemblies(dsOpenCont);
                    BtnNextTab2();
                }
                else
                {
                    MessageBox.Show("No update RA Update Manager.", sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Merges server SYSTEMDLL rows into the local dsASEM table: matching local rows get the
        /// server date and version in the s-prefixed columns, and server-only assemblies are
        /// appended with a local version of zero.
        /// </summary>
        private void BindDsDataAssemblies(DataSet ds)
        {
            bool bNotFound = true;
            try
            {
                // Both early returns leave the grid unbound and IsComplete unchanged.
                if (dsASEM.Tables.Count == 0) return;
                if (!ds.Tables.Contains("SYSTEMDLL")) return;
                // Added columns hold server-side values: ServerLastUpdate, the s-prefixed version
                // parts and, presumably for later steps, Status and Path.
                if (!dsASEM.Tables["SYSTEMDLL"].Columns.Contains("ServerLastUpdate"))
                    dsASEM.Tables["SYSTEMDLL"].Columns.Add("ServerLastUpdate", typeof(DateTime));
                if (!dsASEM.Tables["SYSTEMDLL"].Columns.Contains("Status"))
                    dsASEM.Tables["SYSTEMDLL"].Columns.Add("Status", typeof(string));
                if (!dsASEM.Tables["SYSTEMDLL"].Columns.Contains("Path"))
                    dsASEM.Tables["SYSTEMDLL"].Columns.Add("Path", typeof(string));

                // Server version parts are kept as strings, separate from the local major, minor,
                // build and revision, so both versions can be shown and compared.
                if (!dsASEM.Tables["SYSTEMDLL"].Columns.Contains("smajor"))
                    dsASEM.Tables["SYSTEMDLL"].Columns.Add("smajor", typeof(string));
                if (!dsASEM.Tables["SYSTEMDLL"].Columns.Contains("sminor"))
                    dsASEM.Tables["SYSTEMDLL"].Columns.Add("sminor", typeof(string));
                if (!dsASEM.Tables["SYSTEMDLL"].Columns.Contains("sbuild"))
                    dsASEM.Tables["SYSTEMDLL"].Columns.Add("sbuild", typeof(string));
                if (!dsASEM.Tables["SYSTEMDLL"].Columns.Contains("srevision"))
                    dsASEM.Tables["SYSTEMDLL"].Columns.Add("srevision", typeof(string));

                // Each server row is checked against every local row, and bNotFound stays true only if no
                // matching local row took its values, in which case the server row is appended as
                // a new local row.
                foreach (DataRow rw1 in ds.Tables["SYSTEMDLL"].Rows)                
                {          
                    bNotFound = true;
                    foreach (DataRow rw2 in dsASEM.Tables["SYSTEMDLL"].Rows)                                   
                    {
                        // Only local rows belonging to this SystemID or to UPMGR can take server
                        // values; rows of other systems are passed over.
                        if (rw2["systemid"].ToString().Trim() == SystemID || rw2["systemid"].ToString().Trim() == "UPMGR")
                        {
                            // Names are trimmed before comparing, so trailing spaces in either
                            // file do not stop a match.
                            if (rw2["dllname"].ToString().Trim() != rw1["dllname"].ToString().Trim())
                            {
                                continue;
                            }

                            // Every matching local row is updated, so one server row can fill
                            // several local rows that share a dllname.
                            rw2["ServerLastUpdate"] = rw1["datemodify"];
                            rw2["smajor"] = rw1["major"];
                            rw2["sminor"] = rw1["minor"];
                            rw2["sbuild"] = rw1["build"];
                            rw2["srevision"] = rw1["revision"];

                            bNotFound = false;
                        }
                    }
                    // Rows appended here are searched by later server rows, so a second server row
                    // with the same dllname and a qualifying systemid updates the appended row
                    // instead of adding another.
                    if (bNotFound)
                    {
                        DataRow rwn = dsASEM.Tables["SYSTEMDLL"].NewRow();
                        rwn["systemid"] = rw1["systemid"];
                        rwn["dllname"] = rw1["dllname"];
                        rwn["major"] = "0";
                        rwn["minor"] = "0";
                        rwn["build"] = "0";
                        rwn["revision"] = "0";
                        rwn["smajor"] = rw1["major"];
                        rwn["sminor"] = rw1["minor"];
                        rwn["sbuild"] = rw1["build"];
                        rwn["srevision"] = rw1["revision"];
                        rwn["datemodify"] = rw1["datemodify"];
                        // A new row carries the server date in both date columns, since there is
                        // no local date for it.
                        rwn["ServerLastUpdate"] = rw1["datemodify"];
                        dsASEM.Tables["SYSTEMDLL"].Rows.Add(rwn);
                    }
                }
                // Binding with the SYSTEMUPDATE mode makes the layout use the Local and Server
                // groups when chkRetrieve is checked.
                BindGridData(dsASEM.Tables["SYSTEMDLL"], "SYSTEMUPDATE", true);                
                IsComplete = true;                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.StackTrace + ex.Source, sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Runs four steps in fixed order and reads the dsASEM SYSTEMDLL table, so it relies on
        /// WSCheckAssemblies and BindDsDataAssemblies having filled that table with its server
        /// columns first.
        /// </summary>
        private void UpdateNewDll()
        {
            MoveToBackup();
            MoveFromTemp();
            CreateDtSelfUpdater();
            UpdateAssemblies(dsASEM.Tables["SYSTEMDLL"]);
        }
    }
}
