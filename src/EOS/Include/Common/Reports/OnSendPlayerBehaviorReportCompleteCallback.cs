/*
 * Player behavior report completion callback: the public form takes the info object, and the
 * internal StdCall form takes a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Reports
{
	public delegate void OnSendPlayerBehaviorReportCompleteCallback(SendPlayerBehaviorReportCompleteCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnSendPlayerBehaviorReportCompleteCallbackInternal(IntPtr data);
}
