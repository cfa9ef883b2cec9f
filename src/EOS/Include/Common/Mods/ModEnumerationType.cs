/*
 * Mod listing scope: Installed is 0 and AllAvailable is 1.
 */
namespace Epic.OnlineServices.Mods
{
	public enum ModEnumerationType : int
	{
		Installed = 0,
		AllAvailable = 1,
	}
}
