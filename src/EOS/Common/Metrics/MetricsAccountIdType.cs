/*
 * Metrics account id kinds: Epic is 0 and External is 1.
 */
namespace Epic.OnlineServices.Metrics
{
	public enum MetricsAccountIdType : int
	{
		Epic = 0,
		External = 1,
	}
}
