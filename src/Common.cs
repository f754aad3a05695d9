// Helpers that the form shares: the version of a file.
using System;
using System.Diagnostics;

namespace SelfUpdater
{
	public class Common
	{
		/// <summary>
		/// Gives the four parts of the file's version as text; where the file can't be read, errMsg gets the
		/// reason and the parts keep their values.
		/// </summary>
		public void GetFileVersion(string fileName, ref string major, ref string minor, ref string build, ref string revision, ref string errMsg)
		{
			try
			{
				FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(fileName);
				major = fvi.FileMajorPart.ToString();
				minor = fvi.FileMinorPart.ToString();
				build = fvi.FileBuildPart.ToString();
				revision = fvi.FilePrivatePart.ToString();
			}
			catch (Exception e)
			{
				errMsg = e.Message;
			}
		}
	}
}
