/*
 * Appends timestamped lines to a log file whose name has the short date, with slashes removed,
 * inserted before .log. OpenLogFile must run before any writes. WriteToLog checks the open flag,
 * and WriteToFile writes UTF-8 text plus CR LF and flushes it. Failures return false and leave the
 * reason in ErrMsg.
 */
using System;
using System.IO;
using System.Text;
namespace SelfUpdater.Logfile
{
	/// <summary>
	/// 日志文件类
	/// </summary>
	public class LogFile
	{
		private string FileName;		//log fileName		
		private FileStream fFile;
		public string ErrMsg;
		private bool  lOpen;
		public  string LogFilename
		{
			get{return FileName;}
			set{FileName = value;}
		}

		public LogFile()
		{
			// lOpen starts true and only becomes false when OpenLogFile fails.
			lOpen = true;
		}
		//
		//打开日志文件
		//
		public bool OpenLogFile()
		{
			bool flag = true;
			try
			{
				string s = DateTime.Today.Date.ToShortDateString();
				s = s.Replace("/","");
				// A name without .log gets no date inserted.
				FileName = FileName.Replace(".log","_" + s + ".log");
				// Append keeps earlier entries, and ReadWrite sharing lets other processes open
				// the log while it is written.
				fFile= new FileStream(FileName,FileMode.Append,FileAccess.Write,FileShare.ReadWrite);			
				lOpen = true;
			}
			catch(Exception e)
			{
				ErrMsg = "Create LogFile :" + e.Message + "\n" +  e.Source.ToString() + "\n";
				flag = false ;
				lOpen = false ;
			}
			return flag;
		}
		/// <summary>
		///  关闭日志文件
		/// </summary>
		/// <returns></returns>
		public bool CloseLogFile()
		{			
			bool flag = true ;
			try
			{
				fFile.Close();
			}
			catch(Exception e)
			{
				ErrMsg = "Close Log File :" + e.Message  + "\n"+ e.Source.ToString() + "\n";
				flag = false ;
			}
			return flag;
		}
		/// <summary>
		///  写入日志文件
		/// </summary>
		/// <param name="editxt"></param>
		/// <returns></returns>
		public bool WriteToLog(string editxt)
		{    
			// Nothing is written after a failed open.
			if (lOpen.Equals(false)) return false;
			DateTime dt = DateTime.Now;
			// Each entry is comma-separated: short date, long time, then the text.
			string text = dt.ToShortDateString() + "," 
							+ dt.ToLongTimeString()  + "," 
							+ editxt ;
			return WriteToFile(text);
		}
		private bool WriteToFile(string editxt)
		{
			bool flag = true;
			try
			{
				byte[] bbuf = Encoding.UTF8.GetBytes(editxt);
				fFile.Write(bbuf,0,bbuf.Length);
						
				byte[] bCrCf = new byte[2];
				bCrCf[0] = Convert.ToByte(13);		//0x0d
				bCrCf[1] = Convert.ToByte(10);      //0x0a		
				fFile.Write(bCrCf,0,bCrCf.Length);
				// Flushing after every entry puts lines on disk even if CloseLogFile is never
				// called.
				fFile.Flush();
			}
			catch(Exception e)
			{
				ErrMsg = "Write Log File :" + e.Message + "\n" +  e.Source.ToString() + "\n";
				flag = false ;
			}
			return flag;
		}
	}
}
