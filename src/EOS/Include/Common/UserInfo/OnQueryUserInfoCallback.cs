/*
 * User info query callback: the public form takes the info object, and the internal StdCall form
 * takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.UserInfo
{
	public delegate void OnQueryUserInfoCallback(QueryUserInfoCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnQueryUserInfoCallbackInternal(IntPtr data);
}
