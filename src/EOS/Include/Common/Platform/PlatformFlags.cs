/*
 * Platform setup bit flags; each member is a distinct power of two, so they combine with bitwise
 * OR, and None is 0.
 */
using System;

namespace Epic.OnlineServices.Platform
{
	[Flags]
	public enum PlatformFlags : ulong
	{
		None = 0uL,
		LoadingInEditor = 1uL,
		DisableOverlay = 2uL,
		DisableSocialOverlay = 4uL,
		Reserved1 = 8uL,
		WindowsEnableOverlayD3D9 = 0x10uL,
		WindowsEnableOverlayD3D10 = 0x20uL,
		WindowsEnableOverlayOpengl = 0x40uL,
	}
}
