/*
 * Session update result callback: the public form takes the info object, and the internal StdCall
 * form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Sessions
{
	public delegate void OnUpdateSessionCallback(UpdateSessionCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnUpdateSessionCallbackInternal(IntPtr data);
}
