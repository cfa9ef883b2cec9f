/*
 * Session invite accepted notification callback: the public form takes the info object, and the
 * internal StdCall form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Sessions
{
	public delegate void OnSessionInviteAcceptedCallback(SessionInviteAcceptedCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnSessionInviteAcceptedCallbackInternal(IntPtr data);
}
