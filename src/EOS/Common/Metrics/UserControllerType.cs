/*
 * Controller kinds for metrics, from Unknown at 0 to TouchControl at 3.
 */
namespace Epic.OnlineServices.Metrics
{
	public enum UserControllerType : int
	{
		Unknown = 0,
		MouseKeyboard = 1,
		GamepadControl = 2,
		TouchControl = 3,
	}
}
