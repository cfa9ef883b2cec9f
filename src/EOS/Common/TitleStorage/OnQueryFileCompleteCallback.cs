/*
 * Title storage file query callback: the public form takes the info object, and the internal
 * StdCall form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.TitleStorage
{
	public delegate void OnQueryFileCompleteCallback(QueryFileCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnQueryFileCompleteCallbackInternal(IntPtr data);
}
