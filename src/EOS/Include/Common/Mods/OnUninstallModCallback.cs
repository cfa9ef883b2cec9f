/*
 * Mod uninstall result callback: the public form takes info, and the internal StdCall form takes a
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Mods
{
	public delegate void OnUninstallModCallback(UninstallModCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnUninstallModCallbackInternal(IntPtr data);
}
