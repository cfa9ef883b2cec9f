/*
 * Player storage file delete callback: the public form takes the info object, and the internal
 * StdCall form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate void OnDeleteFileCompleteCallback(DeleteFileCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnDeleteFileCompleteCallbackInternal(IntPtr data);
}
