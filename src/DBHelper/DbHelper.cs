using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using SelfUpdater.Logfile;

namespace SelfUpdater.DBHelper
{	
	//定义关闭等待窗体代理
	public delegate void  CloseWaitFrmDelegate(DataSet ds);
}
