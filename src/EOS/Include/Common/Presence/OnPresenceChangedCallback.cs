/*
 * Presence change notification callback: the public form takes the info object, and the internal
 * StdCall form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Presence
{
	public delegate void OnPresenceChangedCallback(PresenceChangedCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnPresenceChangedCallbackInternal(IntPtr data);
}
