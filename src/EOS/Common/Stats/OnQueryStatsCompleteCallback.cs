/*
 * Stats query completion callback: the public form takes the info object, and the internal StdCall
 * form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Stats
{
	public delegate void OnQueryStatsCompleteCallback(OnQueryStatsCompleteCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnQueryStatsCompleteCallbackInternal(IntPtr data);
}
