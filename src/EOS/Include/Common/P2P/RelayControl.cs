/*
 * Relay use policy: none, allowed or forced, as 0, 1 and 2.
 */
namespace Epic.OnlineServices.P2P
{
	public enum RelayControl : int
	{
		NoRelays = 0,
		AllowRelays = 1,
		ForceRelays = 2,
	}
}
