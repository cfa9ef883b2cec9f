/*
 * Player storage file list query callback: the public form takes the info object, and the internal
 * StdCall form takes a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate void OnQueryFileListCompleteCallback(QueryFileListCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnQueryFileListCompleteCallbackInternal(IntPtr data);
}
