/*
 * Looks in the temp folder for downloaded update files and, if there are any, starts UpdateDLL.exe
 * from the application folder to copy them over. It passes the updater the base directory, the
 * running exe's name, the temp and backup folder names and a TRUE/FALSE flag. CheckNewFiles first
 * lets IsOwnExeUpdated move a new UpdateDLL.exe into place and report whether the running exe is
 * among the new files. When it is, this process is killed so the updater can replace it.
 * CheckSelfNewFiles always sends TRUE and neither moves the updater nor ends the process.
 */
using System;
using System.Web.Services;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;
using SelfUpdater.Utilities;
using Infragistics.Win.UltraWinGrid;

namespace SelfUpdater
{
	/// <summary>
	/// CheckNewAssemblies 
	/// 检查temp目录下的文件是否有更新，若有则执行文件覆盖，并重启程序
	/// </summary>
	public class CheckNewAssemblies 
	{
		public CheckNewAssemblies()
		{}
		public static void CheckNewFiles()
		{
			try
			{
				// These relative folder names resolve against the process's current working
				// directory.
				string tmpDir = "temp";
				string backupDir = "SystemBackup";
				if (!Directory.Exists(tmpDir))
				{
					Directory.CreateDirectory(tmpDir);
				}
				if  (!Directory.Exists(backupDir))
				{
					Directory.CreateDirectory(backupDir);
				}
				DirectoryInfo di = new DirectoryInfo(tmpDir);
				FileInfo[] Newfiles = di.GetFiles();
				if (Newfiles.GetLength(0)>0)
				{
					// Takes the first backslash-prefixed word ending in .exe, e.g.
					// C:\App\Client.exe gives Client.exe; with no match the group value is empty.
					Regex r= new Regex(@"\\(\w+\.exe)");
					Match m = r.Match(Process.GetCurrentProcess().MainModule.FileName);
					string selfExeName = m.Groups[1].Value;
					//判断更新文件中是否有自己exe ，若存在则在此进程执行完后再执行。
					bool isUpdateSelfExe = IsOwnExeUpdated(Newfiles,selfExeName.ToUpper());
					Process p = new Process();
					p.StartInfo.FileName =  AppDomain.CurrentDomain.BaseDirectory + "UpdateDLL.exe";
					// The base directory ends with a backslash, and doubling trailing backslashes
					// keeps the closing quote from being read as escaped, e.g. "C:\App\\"
					// Client.exe temp SystemBackup TRUE.
					p.StartInfo.Arguments =  "\"" + Regex.Replace(AppDomain.CurrentDomain.BaseDirectory, @"\\+$", "$0$0") + "\" " +  selfExeName + " temp SystemBackup " + isUpdateSelfExe.ToString().ToUpper() ;
					p.Start();
					// The updater is already running; ending this process releases the exe file so
					// it can be overwritten.
					if (isUpdateSelfExe)
						Process.GetCurrentProcess().Kill();
				}
			}
			catch(Exception ee)
			{
				// Failures are only written to the console; the caller gets no signal.
				Console.WriteLine(ee.Message);
			}
		}
		public static void CheckSelfNewFiles()
		{
			try
			{
				string tmpDir = "temp";
				string backupDir = "SystemBackup";
				if (!Directory.Exists(tmpDir))
				{
					Directory.CreateDirectory(tmpDir);
				}
				if  (!Directory.Exists(backupDir))
				{
					Directory.CreateDirectory(backupDir);
				}
				DirectoryInfo di = new DirectoryInfo(tmpDir);
				FileInfo[] Newfiles = di.GetFiles();
				if (Newfiles.GetLength(0)>0)
				{
					Regex r= new Regex(@"\\(\w+\.exe)");
					Match m = r.Match(Process.GetCurrentProcess().MainModule.FileName);
					string selfExeName = m.Groups[1].Value;
					Process p = new Process();
					p.StartInfo.FileName =  AppDomain.CurrentDomain.BaseDirectory + "UpdateDLL.exe";
					// The last argument is fixed at TRUE, unlike CheckNewFiles, which sends the
					// computed flag.
					p.StartInfo.Arguments =  "\"" + Regex.Replace(AppDomain.CurrentDomain.BaseDirectory, @"\\+$", "$0$0") + "\" " +  selfExeName + " temp " + backupDir + " TRUE";
					p.Start();
				}
			}
			catch(Exception ee)
			{
				Console.WriteLine(ee.Message);
			}
		}

		/// <summary>
		/// Compares each file name in upper case with selfExeName, which the caller passes already
		/// upper-cased, and returns true on any match. As a side effect, a new UpdateDLL.exe in the
		/// list is moved into the base directory in place of the old one, so the caller then starts
		/// the new updater.
		/// </summary>
		private static bool IsOwnExeUpdated(FileInfo[] newfiles,string selfExeName)
		{
			bool rValue=false;
			for (int i=0 ; i<newfiles.Length ; i++)
			{
				if(newfiles[i].Name.ToUpper().Equals(selfExeName))
				{
					rValue = true ;				
				}
				if (newfiles[i].Name.ToUpper().Equals("UPDATEDLL.EXE"))
				{
					if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "UPDATEDLL.EXE"))
						File.Delete(AppDomain.CurrentDomain.BaseDirectory + "UPDATEDLL.EXE");
					newfiles[i].MoveTo(AppDomain.CurrentDomain.BaseDirectory + "UPDATEDLL.EXE");
				}//ENDOF updateDLL
			}//ENDOF for (int i
			return rValue;
		}
	}
}
