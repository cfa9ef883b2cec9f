/*
 * Mod enumeration result callback: the public form takes info, and the internal StdCall form takes
 * a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Mods
{
	public delegate void OnEnumerateModsCallback(EnumerateModsCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnEnumerateModsCallbackInternal(IntPtr data);
}
