/*
 * Log message receiver: the public form takes a LogMessage, and the internal StdCall form takes a
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Logging
{
	public delegate void LogMessageFunc(LogMessage message);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void LogMessageFuncInternal(IntPtr message);
}
