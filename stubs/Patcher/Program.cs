// Stand-in for the product's patchers RA_Patch.exe and UpdateDLL.exe and for Windows' regsvr32 (stubs/Patcher): it only records that it was started.
using System;
using System.IO;
using System.Reflection;

namespace Patcher
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string self = Assembly.GetEntryAssembly().Location;
			File.AppendAllText(Path.Combine(Path.GetDirectoryName(self), "patcher.log"),
				DateTime.Now.ToString("s") + " " + Path.GetFileName(self) + " started: " + String.Join(" ", args) + Environment.NewLine);
		}
	}
}
