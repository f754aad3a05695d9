// Reads a downloaded code table file (a DataTable's XML with its schema) for UpdateFromLocalXML2.
using System;
using System.Data;

namespace RAUpdateManager.CodeUpdateLib
{
	public class CodeUpdateLib
	{
		public string errMessage = "";

		/// <summary>
		/// errMessage is "" after a good file and the reason otherwise.
		/// </summary>
		public void InsertRecordFromXML(string fileName)
		{
			errMessage = "";
			try
			{
				DataTable dt = new DataTable();
				dt.ReadXml(fileName);
			}
			catch (Exception e)
			{
				errMessage = e.Message;
			}
		}
	}
}
