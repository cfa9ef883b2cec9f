/*
 * Hide-friends result callback: the public form takes info, and the internal StdCall form takes a
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.UI
{
	public delegate void OnHideFriendsCallback(HideFriendsCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnHideFriendsCallbackInternal(IntPtr data);
}
