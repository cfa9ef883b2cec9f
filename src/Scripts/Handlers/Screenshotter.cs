using UnityEngine;
using Rewired;



/// <summary>
/// General class for triggering screenshots in game at 2 different resolutions.
/// Useful for taking standard 1080 shots as well as high-res 4K shots.
/// </summary>
public class Screenshotter : MonoBehaviour {

	void Update () {
		// Debug builds only. The second argument is the supersize factor, so 2 turns 1920x1080
		// into 3840x2160. The fixed names overwrite earlier shots.
		if (GameOptions.Instance.useDebugButtons && Input.GetKeyDown(KeyCode.P)) {
				ScreenCapture.CaptureScreenshot ( "screenshot_hd" + ".png", 1); 
				ScreenCapture.CaptureScreenshot ( "screenshot_4k" + ".png", 2);
		}
	}

}
