/*
 * Read callback outcomes are numbered from 1, so a default zero matches no member.
 */
namespace Epic.OnlineServices.TitleStorage
{
	public enum ReadResult : int
	{
		RrContinuereading = 1,
		RrFailrequest = 2,
		RrCancelrequest = 3,
	}
}
