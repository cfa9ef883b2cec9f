/*
 * Join-game-accepted notification callback: the public form takes the info object, and the
 * internal StdCall form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Presence
{
	public delegate void OnJoinGameAcceptedCallback(JoinGameAcceptedCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnJoinGameAcceptedCallbackInternal(IntPtr data);
}
