/*
 * Packet delivery guarantees, from UnreliableUnordered at 0 to ReliableOrdered at 2.
 */
namespace Epic.OnlineServices.P2P
{
	public enum PacketReliability : int
	{
		UnreliableUnordered = 0,
		ReliableUnordered = 1,
		ReliableOrdered = 2,
	}
}
