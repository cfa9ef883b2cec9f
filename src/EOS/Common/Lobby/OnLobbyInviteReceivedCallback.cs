/*
 * Lobby invite received notification callback: the public form takes info, and the internal
 * StdCall form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Lobby
{
	public delegate void OnLobbyInviteReceivedCallback(LobbyInviteReceivedCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnLobbyInviteReceivedCallbackInternal(IntPtr data);
}
