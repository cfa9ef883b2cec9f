/*
 * Session search find callback: the public form takes the info object, and the internal StdCall
 * form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Sessions
{
	public delegate void SessionSearchOnFindCallback(SessionSearchFindCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void SessionSearchOnFindCallbackInternal(IntPtr data);
}
