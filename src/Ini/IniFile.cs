using System.Runtime.InteropServices; 
using System.Text;

namespace SelfUpdater.Ini 
{
	/// <summary>
	/// Reads and writes INI values through the Win32 profile functions on the file at path.
	/// </summary>
	public class IniFile 
	{
		public string path;
		
		[DllImport("kernel32")] 
		private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
		[DllImport("kernel32")] 
		private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

		/// <summary> 
		/// INIFile Constructor. 
		/// </summary> 
		/// <param name="INIPath"></param> 
		public IniFile(string INIPath)
		{	
			// A path without a folder makes the Win32 profile functions look in the Windows
			// directory.
			path = INIPath;
		}

		/// <summary> 
		/// Write Data to the INI File 
		/// </summary> 
		/// <param name="Section">Section name</param> 
		/// <param name="Key">Key Name</param> 
		/// <param name="Value">Value Name</param> 
		public void IniWriteValue(string Section,string Key,string Value)
		{
			WritePrivateProfileString(Section,Key,Value,this.path);
		}

		/// <summary> 
		/// Read Data Value From the Ini File 
		/// </summary> 
		/// <param name="Section"></param> 
		/// <param name="Key"></param> 
		public string IniReadValue(string Section,string Key)
		{
			// Values longer than the 255-character buffer are cut off. A missing key returns an
			// empty string.
			StringBuilder temp = new StringBuilder(255);
			GetPrivateProfileString(Section,Key,"",temp, 255, this.path);
			return temp.ToString();
		}
	}
}
