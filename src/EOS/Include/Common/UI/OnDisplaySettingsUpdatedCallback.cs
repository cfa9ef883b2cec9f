/*
 * Display settings update notification callback: the public form takes the info object, and the
 * internal StdCall form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.UI
{
	public delegate void OnDisplaySettingsUpdatedCallback(OnDisplaySettingsUpdatedCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnDisplaySettingsUpdatedCallbackInternal(IntPtr data);
}
