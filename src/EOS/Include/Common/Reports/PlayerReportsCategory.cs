/*
 * Report categories, numbered from 0 (Invalid) through 7 (Other).
 */
namespace Epic.OnlineServices.Reports
{
	public enum PlayerReportsCategory : int
	{
		Invalid = 0,
		Cheating = 1,
		Exploiting = 2,
		OffensiveProfile = 3,
		VerbalAbuse = 4,
		Scamming = 5,
		Spamming = 6,
		Other = 7,
	}
}
