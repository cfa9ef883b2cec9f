/*
 * Incoming connection request callback: the public form takes the info object, and the internal
 * StdCall form takes a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.P2P
{
	public delegate void OnIncomingConnectionRequestCallback(OnIncomingConnectionRequestInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnIncomingConnectionRequestCallbackInternal(IntPtr data);
}
