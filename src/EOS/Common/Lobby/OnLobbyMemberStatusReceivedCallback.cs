/*
 * Lobby member status notification callback: the public form takes the info object, and the
 * internal StdCall form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Lobby
{
	public delegate void OnLobbyMemberStatusReceivedCallback(LobbyMemberStatusReceivedCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnLobbyMemberStatusReceivedCallbackInternal(IntPtr data);
}
