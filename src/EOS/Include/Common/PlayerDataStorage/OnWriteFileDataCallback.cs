/*
 * Write-data callback returning a WriteResult: the public form hands back a byte array, while the
 * internal StdCall form gets a buffer pointer and a ref count of bytes written.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate Epic.OnlineServices.PlayerDataStorage.WriteResult OnWriteFileDataCallback(WriteFileDataCallbackInfo data, out byte[] outDataBuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate Epic.OnlineServices.PlayerDataStorage.WriteResult OnWriteFileDataCallbackInternal(IntPtr data, IntPtr outDataBuffer, ref uint outDataWritten);
}
