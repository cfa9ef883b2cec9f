/*
 * Session end result callback: the public form takes info, and the internal StdCall form takes a
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Sessions
{
	public delegate void OnEndSessionCallback(EndSessionCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnEndSessionCallbackInternal(IntPtr data);
}
