/*
 * Show-friends result callback: the public form takes info, and the internal StdCall form takes a
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.UI
{
	public delegate void OnShowFriendsCallback(ShowFriendsCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnShowFriendsCallbackInternal(IntPtr data);
}
