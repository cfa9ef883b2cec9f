/*
 * Lobby destroy result callback: the public form takes info, and the internal StdCall form takes a
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Lobby
{
	public delegate void OnDestroyLobbyCallback(DestroyLobbyCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnDestroyLobbyCallbackInternal(IntPtr data);
}
