/*
 * Downloads one HTTP resource asynchronously into a local file named after the URL with a .jdw
 * suffix, and can resume from a byte offset set with SetRange. StartDownload opens the file,
 * builds the request and begins getting the response. RespCallback checks whether the server
 * honoured the range, raises OnReceiveHttpResponse and starts a chain of 1 KB reads. In that chain
 * ReadCallBack writes each chunk and queues the next read until the stream ends, then raises
 * OnHttpDone. Every stage shares one RequestState; errors and the timeout raise OnHttpError, and
 * StopDownload closes whatever that state still holds open.
 */
using System;
using System.Net;
using System.IO;

namespace SelfUpdater
{
	public class HttpDownAsyn
	{
		//
		// Constant for setting the read buffer size.
		//
		// The read buffer size is set to 1024 bytes (1kb), which is enough most of the time.
		// The buffer size can be enlarged to get a better download speed, in the cost of the memory used.
		internal const int BUFFER_SIZE = 1024;
	
		//
		//Define events
		//
		public event CommonDelegate OnHttpDone;
		/// <summary>
		/// Raised for start-up failures, response or read exceptions and the timeout; the message
		/// text names the stage.
		/// </summary>
		public event CommonDelegate OnHttpError;
		/// <summary>
		/// Raised once per chunk with ByteRecv set to its size, before that chunk is written to the
		/// file.
		/// </summary>
		public event CommonDelegate OnReceiveData;
		/// <summary>
		/// Raised once the headers arrive, carrying canResume, this response's length and the full
		/// resource length.
		/// </summary>
		public event CommonDelegate OnReceiveHttpResponse;
		//
		// Types
		// 
		//
		// To download Data from a Remote Http Server, an instance of WebRequest must
		// be created. But this WebRequest instance can NOT be shared by the application and
		// the Callback function the WebRequest.BeginGetOnResponse method.
		// Thus, we need a (small piece of) state storage, which will:
		//      1. Keeps a refrence to the WebRequest instance
		//      2. Keeps a refrence to the local file to write
		//
		internal class RequestState
		{
			//
			// Public constructor variables
			//
			// Buffer for storing Downloaded Data
			public byte[] BufferRead;

			public HttpWebRequest request;

			public System.IO.FileStream file;

			public System.IO.Stream streamResponse;

			public System.Net.HttpWebResponse response;

			/// <summary>
			/// True only when the server answered 206 Partial Content, meaning the requested range
			/// was honoured.
			/// </summary>
			public bool canResume;
			//
			// Default constructor sets the files
			//
			public RequestState()
			{
				// Its length must match the BUFFER_SIZE count passed to every BeginRead.
				BufferRead = new byte[ BUFFER_SIZE ];
				request = null;
				file =null;
				streamResponse = null;
				canResume = false ;
			}
		}
		//
		// Instance Variables
		//
		//
		// Default ten Minutes
		//
		internal int DefaultTimeout = 10 * 60 * 1000; 
		/// <summary>
		/// Set by StartDownload and cleared by StopDownload; the callbacks reach the same object
		/// through the async state.
		/// </summary>
		internal RequestState myRequestState =null;
		internal string _httpUrl ="";
		internal string _downlaoddir ="C:\\";
		internal string _filename ="";
		internal string _fullfilename="";
		/// <summary>
		/// A start of 0 means a fresh download that truncates the file; an end of 0 means read to
		/// the end of the resource.
		/// </summary>
		internal int _startPos =0 ;
		internal int	_endPos = 0 ;
		public string URL{
			set{_httpUrl = value ;}
		}
		public string DownloadPath{
			set{_downlaoddir = value ;}
		}
		public string FileName{
			get{ return _filename;}
			set{_filename = value;}
		}
		public string FullFileName{
			get{ return _fullfilename;}
		}		
		public int RequestTimeout{
			get{return DefaultTimeout;}
			set{DefaultTimeout=value;}
		}
		/// <summary>
		/// Empty means no proxy; any other value must parse as an absolute URI, otherwise
		/// StartDownload reports OnHttpError.
		/// </summary>
		public string ProxyURL="";
		public HttpDownAsyn(){}
	
		/// <summary>
		/// Takes effect only for the next StartDownload.
		/// </summary>
		public void SetRange(int StartPos, int EndPos)
		{
			_startPos = StartPos ;
			_endPos = EndPos ;
		}
		private System.Net.WebProxy SetProxy(string ProxyUrl)
		{
			System.Net.WebProxy proxyObject = new WebProxy();
			proxyObject.Address = new Uri(ProxyUrl);
			return proxyObject;
		}
		private void GetFileName()
		{
			int pos;
			//若文件名没有设定，则根据url计算出来
			if (_filename.Equals(""))
			{
			 	pos =  _httpUrl.LastIndexOf("/");
				if(pos>-1)
				{
					_filename = _httpUrl.Substring(pos+1);
				}
			}
			_fullfilename = _downlaoddir + "\\"  + _filename + ".jdw";
			_fullfilename = _fullfilename.Replace("\\\\","\\");
		}
		/// <summary>
		/// Closes the response, the stream, the request and the file in that order, nulling each
		/// one so repeated calls do nothing. The finally block clears the shared state even if a
		/// close throws.
		/// </summary>
		public void StopDownload()
		{
			try
			{
				if (myRequestState != null)
				{
					if (myRequestState.response != null)
					{
						myRequestState.response.Close();
						myRequestState.response =null;
					}
					if (myRequestState.streamResponse != null) 
					{
						myRequestState.streamResponse.Close();
						myRequestState.streamResponse =null;
					}
					if (myRequestState.request != null) 
					{
						myRequestState.request.Abort();
						myRequestState.request = null;
					}
					if (myRequestState.file != null) 
					{
						myRequestState.file.Close();
						myRequestState.file = null;
					}
			  	}
				myRequestState = null;
			}
			catch(Exception ee)
			{
				HttpEventArgs e = new HttpEventArgs("StartDownload " + ee.Message + ee.Source);
				if (OnHttpError != null) OnHttpError(this,e);
			}
			finally
			{
				myRequestState = null ;
			}
			
		}
		/// <summary>
		/// Returns as soon as the request is started; the result arrives through the events.
		/// </summary>
		public void StartDownload()
		{
			HttpWebRequest myHttpWebRequest = null;
			try
			{
				GetFileName();
				myHttpWebRequest =(HttpWebRequest)WebRequest.Create(_httpUrl);             
				if (!ProxyURL.Equals("")) 
					myHttpWebRequest.Proxy = SetProxy(ProxyURL);                                                
				myRequestState = new RequestState();
				//Store the state
				myRequestState.request = myHttpWebRequest;
				// A start offset of 0 truncates any old file; otherwise the existing partial file
				// is kept. FileShare.None blocks other opens until the file is closed.
				myRequestState.file = new System.IO.FileStream(_fullfilename,_startPos > 0 ? FileMode.OpenOrCreate : FileMode.Create,FileAccess.Write,FileShare.None);
				if (_startPos > 0)
				{
					myRequestState.file.Position = _startPos;
					// Writing resumes at the start offset, and the Range header asks for the
					// matching bytes, e.g. SetRange(1000, 0) requests bytes=1000- and
					// SetRange(1000, 1999) requests bytes=1000-1999.
					if (_endPos > 0) myHttpWebRequest.AddRange(_startPos, _endPos); else myHttpWebRequest.AddRange(_startPos);
				}
				System.IAsyncResult result=  myHttpWebRequest.BeginGetResponse(new AsyncCallback(RespCallback), myRequestState);
				// Waits on the response handle on the thread pool; if nothing arrives within
				// DefaultTimeout milliseconds (600000 by default), TimeoutCallback runs.
				// executeOnlyOnce is true, so the wait fires at most once.
				System.Threading.ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, new System.Threading.WaitOrTimerCallback(TimeoutCallback), myHttpWebRequest, DefaultTimeout, true);
			}
			catch(WebException e)
			{
				HttpEventArgs ee = new HttpEventArgs(e.Message + "\n" + e.Status);

				if (myHttpWebRequest!=null) myHttpWebRequest.Abort();
				// Carries the server's response, if there was one, to the handler.
				ee.Response = e.Response;
				if (OnHttpError != null) OnHttpError(this,ee);
				
			}
			catch (Exception e)
			{
				HttpEventArgs ee = new HttpEventArgs(e.Message + "\n");
				if (OnHttpError != null) OnHttpError(this,ee);
			}
		}
		/// <summary>
		/// Runs when the response handle signals or the wait expires; only the expiry case aborts
		/// the request and reports the error.
		/// </summary>
		private void TimeoutCallback(object state, bool timedOut)
		{
           if(timedOut) 
			{
				HttpWebRequest request = state as HttpWebRequest;
				if (request != null) 
				{   
					request.Abort();
					HttpEventArgs ee = new HttpEventArgs("Time out waiting for response.");
					if (OnHttpError != null) OnHttpError(this,ee);
				}    
			}
		}
		/// <summary>
		/// Runs on a callback thread when the headers are in, and works only through the
		/// RequestState passed as async state.
		/// </summary>
		private void RespCallback(System.IAsyncResult asynchronousResult)
		{
			try
			{
				// Obtain the 'HttpWebRequest' object that was passed into the asynchronous call.
				RequestState myRequestState = (RequestState)asynchronousResult.AsyncState;
                HttpWebRequest myHttpWebRequest = myRequestState.request;
                myRequestState.response = (HttpWebResponse)myHttpWebRequest.EndGetResponse(asynchronousResult);
				//
                //Print to the screen the Headers send back by the server for debug purposes
                //
                foreach (string header in myRequestState.response.Headers.AllKeys)
                   System.Console.WriteLine(header + " : "
                            + myRequestState.response.Headers[header]);
				
				// 
				// Check whether  the Server support Resume
				//
                myRequestState.canResume = myRequestState.response.StatusCode == HttpStatusCode.PartialContent;
				//
				//Get Totoal Content Length 
				//
				long  ContentLengh = myRequestState.response.ContentLength;
				// Full resource size, which is reported to handlers to drive progress.
				long TotalContentLen = 0;
				//if Resume from Break point, we need to Get Real Content-Length from Content-range
				if (myRequestState.canResume)
				{
					// Content-Range reads like bytes 1000-4999/5000, so the number after the last
					// slash is the full size, 5000.
					string content_range = myRequestState.response.Headers["Content-Range"];
					int pos = content_range.LastIndexOf("/");
					if (pos >-1)
					{
						TotalContentLen = Convert.ToInt32(content_range.Substring(pos+1));
					}
						
				}
				else
				{
					//
					// Server want us to re-start download from the very beginning!
					//
					myRequestState.file.Position =0 ;
					// On a plain 200 the file is rewound to 0, so the full size is this response's
					// length, which is -1 when the server sends none.
					TotalContentLen = ContentLengh;
				}		

				HttpEventArgs e = new HttpEventArgs("Received Response");
				e.canResume = myRequestState.canResume;
				e.CurrentContentLen = ContentLengh ;
				e.TotalContentLen = TotalContentLen;
				if (OnReceiveHttpResponse != null) 
					OnReceiveHttpResponse(this,e);
				// Read the Response data into the RequestState buffer
				// Start reading the Http Response stream.
				//The task is to save data from the server to a local FILE as much and as fast as possible
				//
				System.IO.Stream responseStream = myRequestState.response.GetResponseStream();
				// Stored in the shared state so ReadCallBack and StopDownload can reach it.
				myRequestState.streamResponse = responseStream;

				// Begin reading contents of the HTTP response.
				// It is IMPORTANT to make SURE the buffer size here is 1K, so that the Sar=ver is more likely to send data in (1k/1k = 1 times in general)
				// if it is too fast, then lots of data will be amassed in net buffer, and read complete all at once.
				responseStream.BeginRead( 
												myRequestState.BufferRead, 0, BUFFER_SIZE, 
												new AsyncCallback(ReadCallBack), myRequestState);
				return;
            }
			catch(WebException e)
			{
				// Closes everything before the error is raised, so handlers see a stopped
				// download.
				StopDownload();
				HttpEventArgs ee = new HttpEventArgs("RespCallback Exception raised!\n" + e.Message + "\n" +e.Status);
				ee.Response = e.Response ;
				if (OnHttpError!=null) OnHttpError(this,ee);
			}
			catch(Exception e)
			{
				StopDownload();
				HttpEventArgs ee = new HttpEventArgs("RespCallback Exception raised!\n" + e.Message);
				if (OnHttpError!=null) OnHttpError(this,ee);
			}
			return;
		}

		/// <summary>
		/// Each call completes one read. It either writes the bytes and starts the next read with
		/// itself as callback, or on a zero-byte read closes the stream and file and raises
		/// OnHttpDone. Reads therefore run one after another, and the file is written in order.
		/// </summary>
		private void ReadCallBack(IAsyncResult asyncResult)
		{
			try
			{
				RequestState myRSAg = ((RequestState)asyncResult.AsyncState);
				
				System.IO.Stream responseStream = myRSAg.streamResponse;
				//
				// Read the Response Stream here and save it to FILE stream (Disk Write)
				//
				int bytesRead = responseStream.EndRead( asyncResult );
				if (bytesRead > 0 )
				{
					HttpEventArgs e = new HttpEventArgs("Received data");
					e.ByteRecv = bytesRead;
					if (OnReceiveData != null) OnReceiveData(this,e);
					myRSAg.file.Write(myRSAg.BufferRead,0,bytesRead);
					//
					// Continue READ until we recieved nothing in Response Stream
					//
					responseStream.BeginRead(
												myRSAg.BufferRead, 0 , BUFFER_SIZE, 
												new AsyncCallback(ReadCallBack),  myRSAg);
					return ;
				}
				else
				{
					responseStream.Close();
					myRSAg.file.Close();          // don't forget to Close the file stream here! Other wise can not read next half part.
					// Nulled so a later StopDownload does not close the file a second time.
					myRSAg.file = null;
					// The response and request stay in the shared state until StopDownload runs.
					HttpEventArgs  e = new HttpEventArgs("Done");
					if (OnHttpDone!= null) OnHttpDone(this,e);
				}
			}			
			catch(WebException e )
			{
				StopDownload();
				HttpEventArgs ee = new HttpEventArgs("RespCallback Exception raised!\n" + e.Message + "\n" +e.Status);
				ee.Response = e.Response ;
				if (OnHttpError!=null) OnHttpError(this,ee);
			}
			catch(Exception e)
			{
				StopDownload();
				HttpEventArgs ee = new HttpEventArgs("RespCallback Exception raised!\n" + e.Message);
				if (OnHttpError!=null) OnHttpError(this,ee);
			}
		}
	}
}
