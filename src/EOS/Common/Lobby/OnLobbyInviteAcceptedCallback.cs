/*
 * Lobby invite accepted notification callback: the public form takes info, and the internal
 * StdCall form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Lobby
{
	public delegate void OnLobbyInviteAcceptedCallback(LobbyInviteAcceptedCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnLobbyInviteAcceptedCallbackInternal(IntPtr data);
}
