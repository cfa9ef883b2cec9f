/*
 * Read-data callback that returns a ReadResult to continue, fail or cancel the read; the internal
 * StdCall form takes a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.TitleStorage
{
	public delegate Epic.OnlineServices.TitleStorage.ReadResult OnReadFileDataCallback(ReadFileDataCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate Epic.OnlineServices.TitleStorage.ReadResult OnReadFileDataCallbackInternal(IntPtr data);
}
