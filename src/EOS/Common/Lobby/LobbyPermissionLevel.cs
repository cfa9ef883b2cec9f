/*
 * Lobby permission levels, with fixed int values 0, 1 and 2.
 */
namespace Epic.OnlineServices.Lobby
{
	public enum LobbyPermissionLevel : int
	{
		Publicadvertised = 0,
		Joinviapresence = 1,
		Inviteonly = 2,
	}
}
