// The progress dialog that ShowProgressUI shows and DoSomeWork drives, from a pool thread, through IProgressCallback.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelfUpdater
{
	/// <summary>
	/// Modal dialog that a worker thread updates through IProgressCallback. Every update is queued
	/// to the dialog's own thread, and the only state the worker reads back is the cancel flag.
	/// </summary>
	public class ProgressWindow : Form, IProgressCallback
	{
		private Label lblText = new Label();
		private ProgressBar progressBar = new ProgressBar();
		private Button btnCancel = new Button();
		/// <summary>
		/// Set on the UI thread by Cancel and read by the worker through IsAborting. It is volatile
		/// so the worker's polling loop sees the change without a lock.
		/// </summary>
		private volatile bool aborting = false;

		public ProgressWindow()
		{
			lblText.SetBounds(12, 12, 268, 20);
			progressBar.SetBounds(12, 38, 268, 20);
			btnCancel.SetBounds(205, 68, 75, 23);
			btnCancel.Text = "Cancel";
			btnCancel.Click += new EventHandler(btnCancel_Click);
			ClientSize = new Size(292, 100);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			Controls.AddRange(new Control[] { lblText, progressBar, btnCancel });
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			aborting = true;
		}

		/// <summary>
		/// Runs work directly when already on the dialog's thread. From any other thread it posts
		/// the work with BeginInvoke and returns without waiting for it.
		/// </summary>
		private void OnOwnThread(MethodInvoker work)
		{
			if (InvokeRequired) BeginInvoke(work);
			else work();
		}

		public void SetRange(int minimum, int maximum)
		{
			OnOwnThread(delegate { progressBar.Minimum = minimum; progressBar.Maximum = maximum; });
		}

		public void SetText(string text)
		{
			OnOwnThread(delegate { lblText.Text = text; });
		}

		public void StepTo(int val)
		{
			OnOwnThread(delegate { progressBar.Value = val; });
		}

		public void Increment(int val)
		{
			OnOwnThread(delegate { progressBar.Increment(val); });
		}

		public bool IsAborting
		{
			get { return aborting; }
		}

		public void End()
		{
			OnOwnThread(delegate { Close(); });
		}
	}
}
