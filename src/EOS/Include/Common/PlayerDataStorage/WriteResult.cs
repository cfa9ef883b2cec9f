/*
 * Write callback outcomes are numbered from 1, so a default zero matches no member.
 */
namespace Epic.OnlineServices.PlayerDataStorage
{
	public enum WriteResult : int
	{
		ContinueWriting = 1,
		CompleteRequest = 2,
		FailRequest = 3,
		CancelRequest = 4,
	}
}
