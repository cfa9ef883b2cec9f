/*
 * Release signature callable through StdCall: it takes one pointer and returns nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Platform
{
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void ReleaseMemoryFunc(System.IntPtr pointer);
}
