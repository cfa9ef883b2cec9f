/*
 * Lobby member status changes, numbered explicitly from 0 through 5.
 */
namespace Epic.OnlineServices.Lobby
{
	public enum LobbyMemberStatus : int
	{
		Joined = 0,
		Left = 1,
		Disconnected = 2,
		Kicked = 3,
		Promoted = 4,
		Closed = 5,
	}
}
