// Event data of HttpDownAsyn's events: the message, the response and the byte counts of a download.
using System;
using System.Net;

namespace SelfUpdater
{
	public class HttpEventArgs : EventArgs
	{
		public string SockMsg;
		public WebResponse Response;
		public bool canResume;
		public long CurrentContentLen;
		public long TotalContentLen;
		public int ByteRecv;

		public HttpEventArgs(string Message)
		{
			SockMsg = Message;
		}
	}
}
