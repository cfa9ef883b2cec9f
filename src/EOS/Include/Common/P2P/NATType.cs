/*
 * NAT classes, from Unknown at 0 to Strict at 3.
 */
namespace Epic.OnlineServices.P2P
{
	public enum NATType : int
	{
		Unknown = 0,
		Open = 1,
		Moderate = 2,
		Strict = 3,
	}
}
