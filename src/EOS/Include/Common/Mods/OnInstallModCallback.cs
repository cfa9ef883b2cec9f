/*
 * Mod install result callback: the public form takes info, and the internal StdCall form takes a
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Mods
{
	public delegate void OnInstallModCallback(InstallModCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnInstallModCallbackInternal(IntPtr data);
}
