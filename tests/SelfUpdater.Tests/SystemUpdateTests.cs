// Tests of the System Update option and of the rules that the update lists rest on.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Xunit;
using static SelfUpdater.Tests.TestProgram;

namespace SelfUpdater.Tests
{
	public class SystemUpdateTests
	{
		[Fact]
		public void SystemUpdateRecordsTheActivityAndMovesToTab1OnlyWhereCdIniIsThere()
		{
			// Each test returns straight away, with no assertions, whenever RunInProgramFolder
			// reports true.
			if (RunInProgramFolder(this)) return;
			using (FormHost host = new FormHost())
			{
				Assert.True(host.Said("No update RA Update Manager."));
				// System Update is selected with a CD.INI path that does not exist, so that the
				// first Next click has to stop on the missing-file message.
				host.Do(f => { ((RadioButton)Field(f, "rdSystemUpdate")).Checked = true; f.CDINI_Path = Dir + "\\missing.INI"; });
				host.Click("btnNext");
				Assert.True(host.Said("'CD.ini' is missing. Update abort."));
				// A failed check leaves the wizard on tab 0, and Next can be pressed again after
				// the path is corrected.
				Assert.Equal(0, host.Tab);

				host.Do(f => f.CDINI_Path = Dir + "\\CD.INI");
				host.Click("btnNext");
				Assert.Equal(1, host.Tab);
				// Only the second, successful attempt is expected to write the AC001 entry to the
				// server's activity.log.
				Assert.Contains("AC001\tUpdate System DLL", File.ReadAllText(Path.Combine(ServerDir, "activity.log")));
			}
		}

		// The local component table merged with the server's list, as BindDsDataAssemblies hands it to BindGridData.
		internal static DataTable Merged(params object[][] rows)
		{
			// Server versions go into the s-prefixed columns, and Status starts empty.
			DataTable dt = new DataTable("SYSTEMDLL");
			foreach (string c in new[] { "systemid", "dllname", "smajor", "sminor", "sbuild", "srevision", "Status" }) dt.Columns.Add(c, typeof(string));
			dt.Columns.Add("datemodify", typeof(DateTime));
			dt.Columns.Add("ServerLastUpdate", typeof(DateTime));
			foreach (object[] r in rows)
			{
				// Every version string must have four dotted parts, or the indexing below throws.
				string[] v = ((string)r[1]).Split('.');
				// A third element in a row replaces the default server date, which is one month
				// after the local datemodify; DBNull gives a row with no server date.
				dt.Rows.Add("UPMGR", r[0], v[0], v[1], v[2], v[3], "", new DateTime(2026, 8, 1), r.Length > 2 ? r[2] : new DateTime(2026, 9, 1));
			}
			return dt;
		}

		static string[] Listed(frmRAUpdateManager f, string grid, string column)
		{
			// Cell values are read with ToString, so a null cell would throw.
			return ((UltraGrid)Field(f, grid)).Rows.Select(r => r.Cells[column].Value.ToString()).ToArray();
		}

		[Fact]
		public void BindGridDataListsHigherServerVersionsOnlyEveryRowWhenForcedAndNewForAMissingFile()
		{
			if (RunInProgramFolder(this)) return;
			frmRAUpdateManager f = new frmRAUpdateManager();
			// The files beside the program are all at 1.0.0.0.
			DataTable dt = Merged(
				new object[] { "SelfUpdater.dll", "2.0.0.0" },
				new object[] { "Infragistics.Stub.dll", "0.9.9.9" },
				new object[] { "SelfUpdater.Tests.exe", "1.1.0.0" },
				new object[] { "RA_Patch.exe", "1.0.1.0" },
				new object[] { "UpdateDLL.exe", "1.0.0.0" },
				new object[] { "UpdateServer.exe", "1.0.0.1" },
				new object[] { "Missing.dll", "0.0.0.1" },
				new object[] { "NoDate.dll", "9.0.0.0", DBNull.Value });
			Call(f, "BindGridData", dt, "SYSTEMUPDATE", true);
			Assert.Equal(new[] { "SelfUpdater.dll", "SelfUpdater.Tests.exe", "RA_Patch.exe", "UpdateServer.exe", "Missing.dll" }, Listed(f, "ugGrid", "dllname"));
			// lmajor holds the whole local version as one dotted string, or New when the file is
			// absent.
			Assert.Equal(new[] { "1.0.0.0", "1.0.0.0", "1.0.0.0", "1.0.0.0", "New" }, Listed(f, "ugGrid", "lmajor"));

			// The System Update layout takes chkForceUpdate when it binds, so the next bind lists every server row.
			((RadioButton)Field(f, "rdSystemUpdate")).Checked = true;
			((CheckBox)Field(f, "chkForceUpdate")).Checked = true;
			Call(f, "BindGridData", dt, "SYSTEMUPDATE", true);
			Call(f, "BindGridData", dt, "SYSTEMUPDATE", true);
			// Forcing widens the list from five rows to seven of the eight merged rows.
			Assert.Equal(7, ((UltraGrid)Field(f, "ugGrid")).Rows.Count);
		}

		[Fact]
		public void BindGridDataListingListsOnlyComponentsWithALaterServerDate()
		{
			if (RunInProgramFolder(this)) return;
			frmRAUpdateManager f = new frmRAUpdateManager();
			DataTable dt = new DataTable("SYSTEMDLL");
			// This listing reads plain major/minor/build/revision columns, not the s-prefixed
			// ones.
			foreach (string c in new[] { "systemid", "dllname", "major", "minor", "build", "revision" }) dt.Columns.Add(c, typeof(string));
			dt.Columns.Add("datemodify", typeof(DateTime));
			dt.Columns.Add("ServerLastUpdate", typeof(DateTime));
			DateTime local = new DateTime(2026, 8, 1);
			dt.Rows.Add("UPMGR", "Later.dll", "1", "0", "0", "1", local, local.AddDays(1));
			dt.Rows.Add("UPMGR", "Same.dll", "1", "0", "0", "1", local, local);
			dt.Rows.Add("UPMGR", "Earlier.dll", "1", "0", "0", "1", local, local.AddDays(-1));
			dt.Rows.Add("UPMGR", "NotOnServer.dll", "1", "0", "0", "0", local, DBNull.Value);
			Call(f, "BindGridDataListing", dt, "SYSTEMUPDATE", true);
			// The test is strictly later: a date that is the same or earlier is not listed, and a
			// null server date is not listed either.
			Assert.Equal(new[] { "Later.dll" }, Listed(f, "ugListing", "dllname"));
		}

		[Fact]
		public void CodeUpdateListsTheTablesThatTheHostDatesLater()
		{
			if (RunInProgramFolder(this)) return;
			frmRAUpdateManager f = new frmRAUpdateManager();
			((RadioButton)Field(f, "rdUpdateCode")).Checked = true;
			// The local table is added to the form's dsCodeUpdate, so BindDsDataCodeUpdate
			// compares the host list against it.
			DataTable local = ((DataSet)Field(f, "dsCodeUpdate")).Tables.Add("CODEUPDATE");
			foreach (string c in new[] { "systemid", "tablename", "tabledesc" }) local.Columns.Add(c, typeof(string));
			local.Columns.Add("last_update", typeof(DateTime));
			// Clone copies only the schema, so the host rows are added separately.
			DataTable host = local.Clone();
			DateTime day = new DateTime(2026, 8, 1);
			local.Rows.Add("UPMGR", "LATER", "Later", day);
			local.Rows.Add("UPMGR", "SAME", "Same", day);
			host.Rows.Add("UPMGR", "LATER", "Later", day.AddDays(1));
			host.Rows.Add("UPMGR", "SAME", "Same", day);
			DataSet hostList = new DataSet();
			hostList.Tables.Add(host);
			Call(f, "BindDsDataCodeUpdate", hostList);
			Assert.Equal(new[] { "LATER" }, Listed(f, "ugGrid", "tablename"));
			// The listed row carries the host's last_update, one day after the local one, in
			// ServerLastUpdate.
			Assert.Equal(day.AddDays(1), ((UltraGrid)Field(f, "ugGrid")).Rows[0].Cells["ServerLastUpdate"].Value);
		}
	}
}
