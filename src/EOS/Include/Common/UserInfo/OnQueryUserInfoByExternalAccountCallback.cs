/*
 * User info by external account callback: the public form takes the info object, and the internal
 * StdCall form takes a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.UserInfo
{
	public delegate void OnQueryUserInfoByExternalAccountCallback(QueryUserInfoByExternalAccountCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnQueryUserInfoByExternalAccountCallbackInternal(IntPtr data);
}
