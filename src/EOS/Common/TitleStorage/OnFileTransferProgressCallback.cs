/*
 * Title storage transfer progress callback: the public form takes the info object, and the
 * internal StdCall form takes a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.TitleStorage
{
	public delegate void OnFileTransferProgressCallback(FileTransferProgressCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnFileTransferProgressCallbackInternal(IntPtr data);
}
