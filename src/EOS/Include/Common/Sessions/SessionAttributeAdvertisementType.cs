/*
 * Session attribute advertising choice: DontAdvertise is 0 and Advertise is 1.
 */
namespace Epic.OnlineServices.Sessions
{
	public enum SessionAttributeAdvertisementType : int
	{
		DontAdvertise = 0,
		Advertise = 1,
	}
}
