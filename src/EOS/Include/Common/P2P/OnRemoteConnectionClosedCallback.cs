/*
 * Remote connection closed callback: the public form takes the info object, and the internal
 * StdCall form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.P2P
{
	public delegate void OnRemoteConnectionClosedCallback(OnRemoteConnectionClosedInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnRemoteConnectionClosedCallbackInternal(IntPtr data);
}
