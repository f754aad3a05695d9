// Tests of the start: the version label, the start check against the update server and the progress dialog.
using System.Windows.Forms;
using Xunit;
using static SelfUpdater.Tests.TestProgram;

namespace SelfUpdater.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartWithNoComponentOnServerShowsVersionClosesDialogAndStaysOnOptions()
		{
			if (RunInProgramFolder(this)) return;
			// Started from another working folder, as a shortcut may start it.
			using (FormHost host = new FormHost(f => System.Environment.CurrentDirectory = System.IO.Path.GetTempPath()))
			{
				Assert.True(host.Said("No update RA Update Manager."));
				Assert.Equal("Version 1.0.0.0", host.Do(f => ((Label)Field(f, "lblVersion")).Text));
				Assert.False(host.Do(f => ((Form)Field(f, "fpbar")).Visible));
				Assert.True(host.Do(f => f.Visible));
				Assert.Equal(0, host.Tab);
			}
		}
	}
}
