// The dialog that CheckRecord shows while XML/ASSEMBLIES.xml downloads; the form hands it its download events.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelfUpdater.ProgressUI
{
	public class PBar : Form
	{
		private Label lblFile = new Label();
		private ProgressBar pgBar = new ProgressBar();
		private string fileName = "";
		private int percent = 0;
		// The events come from the download's thread, and a done or a failure may come before the dialog shows.
		private volatile bool done = false;

		public PBar()
		{
			Text = "Downloading";
			lblFile.SetBounds(12, 12, 268, 20);
			pgBar.SetBounds(12, 38, 268, 20);
			ClientSize = new Size(292, 72);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Controls.Add(lblFile);
			Controls.Add(pgBar);
		}

		public void OnFileStart(string FileName)
		{
			fileName = FileName;
			percent = 0;
			done = false;
			Post(ShowState);
		}

		public bool OnReceiveFile(int bytesReceived)
		{
			percent = bytesReceived;
			Post(ShowState);
			return true;
		}

		public void OnFileDone(string FileName)
		{
			done = true;
			Post(CloseIfDone);
		}

		public void OnError(string Message)
		{
			done = true;
			Post(CloseIfDone);
		}

		private void Post(MethodInvoker work)
		{
			if (IsHandleCreated) BeginInvoke(work);
		}

		private void ShowState()
		{
			lblFile.Text = fileName + "  " + percent + "%";
			pgBar.Value = Math.Max(0, Math.Min(100, percent));
		}

		// Only a shown dialog closes: the update's own downloads raise the same events while it is hidden.
		private void CloseIfDone()
		{
			if (done && Visible) Close();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible)
			{
				ShowState();
				BeginInvoke(new MethodInvoker(CloseIfDone));
			}
		}
	}
}
