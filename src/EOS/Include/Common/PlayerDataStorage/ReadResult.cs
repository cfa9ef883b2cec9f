/*
 * Read callback outcomes are numbered from 1, so a default zero matches no member.
 */
namespace Epic.OnlineServices.PlayerDataStorage
{
	public enum ReadResult : int
	{
		ContinueReading = 1,
		FailRequest = 2,
		CancelRequest = 3,
	}
}
