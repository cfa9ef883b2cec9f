/*
 * Presence states, from Offline at 0 to DoNotDisturb at 4.
 */
namespace Epic.OnlineServices.Presence
{
	public enum Status : int
	{
		Offline = 0,
		Online = 1,
		Away = 2,
		ExtendedAway = 3,
		DoNotDisturb = 4,
	}
}
