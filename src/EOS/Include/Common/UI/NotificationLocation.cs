/*
 * Screen corners for notifications, from TopLeft at 0 to BottomRight at 3.
 */
namespace Epic.OnlineServices.UI
{
	public enum NotificationLocation : int
	{
		TopLeft = 0,
		TopRight = 1,
		BottomLeft = 2,
		BottomRight = 3,
	}
}
