/*
 * Player storage write completion callback: the public form takes the info object, and the
 * internal StdCall form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate void OnWriteFileCompleteCallback(WriteFileCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnWriteFileCompleteCallbackInternal(IntPtr data);
}
