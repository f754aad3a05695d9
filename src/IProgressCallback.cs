/*
 * Declares the event delegate that the downloader raises, and a progress interface through which
 * workers set range, text and position, check whether the user is aborting and signal the end.
 */
using SelfUpdater.Utilities;


namespace SelfUpdater
{
	//公共委托
	public delegate void CommonDelegate(object sender,HttpEventArgs e);
	public delegate void CloseFrmDelegate();
	//
	//进度条回调接口
	//
	public interface IProgressCallback
	{
		/// <summary>
		//设置进度范围。分步水平进度条用。 
		/// </summary>
		/// <remarks>
		/// 相当于 Win32 中 SetRange 的包装器 
		/// </remarks>
		void SetRange(int minimum,int maximum);
		/// <summary>
		//设置进度文本。文本是如何处理的未作说明。通常文本显示在对话框上。 
		/// </summary>
		/// <remarks>
		/// Win32 中无相应的消息。这是一个具有相当普遍性的消息，它被设计用于
		/// 为进度条指出应报告什么活动。 
		/// </remarks>
		void SetText(string text);
	//
	//分步序增1
	//
		void StepTo(int val);
		void Increment(int val);
		//获取中断过程状态
		bool IsAborting{get;} 

		void End();
	}
}
