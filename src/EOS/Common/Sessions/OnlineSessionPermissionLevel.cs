/*
 * Session permission levels, with fixed int values 0, 1 and 2.
 */
namespace Epic.OnlineServices.Sessions
{
	public enum OnlineSessionPermissionLevel : int
	{
		PublicAdvertised = 0,
		JoinViaPresence = 1,
		InviteOnly = 2,
	}
}
