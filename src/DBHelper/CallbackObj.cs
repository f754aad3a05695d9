/*
 * Holds the DataSet, close delegate and error text an async callback reads.
 */
using System.Data;

namespace SelfUpdater.DBHelper
{
	public class CallbackObj
	{
		public DataSet ds = new DataSet();
		public CloseWaitFrmDelegate closeDeg = null;
		public string ErrMsg = "";
	}
}
