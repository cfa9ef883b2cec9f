/*
 * Active player sanctions query callback: the public form takes the info object, and the internal
 * StdCall form takes a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Sanctions
{
	public delegate void OnQueryActivePlayerSanctionsCallback(QueryActivePlayerSanctionsCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnQueryActivePlayerSanctionsCallbackInternal(IntPtr data);
}
