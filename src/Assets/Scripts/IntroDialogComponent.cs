/*
 * Serializable record of one intro dialog step, set in the Inspector: which text to show, how the
 * kid looks, camera target and pacing flags.
 */
using Com.LuisPedroFonseca.ProCamera2D;

[System.Serializable]
public class IntroDialogComponent
{
	public enum Mood
	{
		CALM,
		COOL,
		FRUSTRATED,
		HAPPY,
		HAPPY2,
		LAUGH,
		LAUGH2,
		LAUGH3
	}
	public string textKey;
	public bool momComment;
	public string kidAnimationName;
	public bool waitForButtonPress;
	public bool screenShake;
	public bool buttonSmash;
	public CinematicTarget cinematicTarget;
	public Mood mood;
}
