/*
 * Lobby attribute visibility levels: Public is 0 and Private is 1.
 */
namespace Epic.OnlineServices.Lobby
{
	public enum LobbyAttributeVisibility : int
	{
		Public = 0,
		Private = 1,
	}
}
