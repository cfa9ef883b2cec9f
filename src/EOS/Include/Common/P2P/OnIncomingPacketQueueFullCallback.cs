/*
 * Incoming packet queue full callback: the public form takes the info object, and the internal
 * StdCall form takes a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.P2P
{
	public delegate void OnIncomingPacketQueueFullCallback(OnIncomingPacketQueueFullInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnIncomingPacketQueueFullCallbackInternal(IntPtr data);
}
