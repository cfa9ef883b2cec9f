/*
 * Allocator signature callable through StdCall: it takes a size and an alignment and returns a
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Platform
{
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate System.IntPtr AllocateMemoryFunc(System.UIntPtr sizeInBytes, System.UIntPtr alignment);
}
