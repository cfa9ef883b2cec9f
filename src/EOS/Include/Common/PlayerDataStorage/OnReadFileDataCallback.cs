/*
 * Player storage read-data callback: both forms return a ReadResult to continue, fail or cancel,
 * and the internal StdCall form takes a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate Epic.OnlineServices.PlayerDataStorage.ReadResult OnReadFileDataCallback(ReadFileDataCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate Epic.OnlineServices.PlayerDataStorage.ReadResult OnReadFileDataCallbackInternal(IntPtr data);
}
