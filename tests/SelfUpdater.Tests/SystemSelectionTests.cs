// Tests of CD.INI: the system list on tab 4, the system selection, and the rules of the configuration read.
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
	public class SystemSelectionTests
	{
		[Fact]
		public void ChoosingTheSecondSystemMakesItsIdTheSystemId()
		{
			if (RunInProgramFolder(this)) return;
			// [SYSTEM] and [SYSTEM1] are the first two system sections and become the two rows of
			// ugSystem, in that order.
			string ini = WriteIni("[GENERAL]\nAC=AC001\n[SYSTEM]\nName=First System\nID=SYS1\nSystemDirectory=" + Dir +
				"\n[SYSTEM1]\nName=Second System\nID=SYS2\nSystemDirectory=" + Dir + "\n");
			using (FormHost host = new FormHost(f => f.CDINI_Path = ini))
			{
				Assert.True(host.Said("No update RA Update Manager."));
				UltraGrid systems = host.Do(f => (UltraGrid)Field(f, "ugSystem"));
				Assert.Equal(new[] { "First System", "Second System" }, systems.Rows.Select(r => r.Cells["Name"].Text).ToArray());

				host.Do(f => ((UltraTabControl)Field(f, "uTab")).Tabs[4].Selected = true);
				// Next on tab 4 with no row selected only shows a prompt; it does not choose a
				// system.
				host.Click("btnNext");
				Assert.True(host.Said("Please select system to update"));

				host.Do(f => ((DataGridView)systems.Controls[0]).Rows[1].Selected = true);
				host.Click("btnNext");
				// The ID of the selected row, not its name, becomes SystemID, and the form returns
				// to tab 0.
				Assert.Equal("SYS2", host.Do(f => Field(f, "SystemID")));
				Assert.Equal(0, host.Tab);
			}
		}

		[Fact]
		public void ConfigurationCountsSectionsToTheFirstGapRefusesAMissingFolderAndListsDosAndRegisteredSystems()
		{
			if (RunInProgramFolder(this)) return;
			frmRAUpdateManager f = new frmRAUpdateManager();
			// There is no [SYSTEM2], so [SYSTEM3] comes after a gap and is not counted:
			// iTotalSystem is 2.
			f.CDINI_Path = WriteIni("[SYSTEM]\nName=Win\nID=W\nSystemDirectory=" + Dir +
				"\n[SYSTEM1]\nName=Dos\nID=D\nSystemDirectory=" + Dir + "\nTableDirectory=" + Dir + "\nRegister=1" +
				"\n[SYSTEM3]\nName=AfterGap\nID=G\nSystemDirectory=" + Dir + "\n");
			// Success is an empty string, and PATCH_TEMP is created beside the program during this
			// read.
			Assert.Equal("", Call(f, "Initialize_Configuration"));
			Assert.Equal(2, f.iTotalSystem);
			Assert.True(Directory.Exists(Path.Combine(Dir, "PATCH_TEMP")));

			Call(f, "ListSystem");
			DataRow[] rows = f.dsCheckSys.Tables["SYSTEM"].Rows.Cast<DataRow>().ToArray();
			Assert.Equal(new object[] { "Win", "WIN", false }, new[] { rows[0]["Name"], rows[0]["Based"], rows[0]["Reg"] });
			// The second section has a TableDirectory and Register=1, and it is listed as
			// DOS-based and registered; the first, without them, is WIN and not registered.
			Assert.Equal(new object[] { "Dos", "DOS", true }, new[] { rows[1]["Name"], rows[1]["Based"], rows[1]["Reg"] });

			// The second section's SystemDirectory names a folder that does not exist, which makes
			// the whole read fail with the message below.
			f.CDINI_Path = WriteIni("[SYSTEM]\nName=Win\nID=W\nSystemDirectory=" + Dir + "\n[SYSTEM1]\nName=Gone\nID=X\nSystemDirectory=" + Dir + "/gone\n");
			Assert.Equal("Invalid path in System Configuration file.", Call(f, "Initialize_Configuration"));
		}
	}
}
