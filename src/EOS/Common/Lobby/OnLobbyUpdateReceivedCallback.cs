/*
 * Lobby update notification callback: the public form takes the info object, and the internal
 * StdCall form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Lobby
{
	public delegate void OnLobbyUpdateReceivedCallback(LobbyUpdateReceivedCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnLobbyUpdateReceivedCallbackInternal(IntPtr data);
}
