/*
 * Shows a smoothed FPS counter in the top-left corner when GameOptions enables it, and can cap the
 * frame rate at start.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;
    public bool ShowFPS = true;
    public bool Limit60FPS = true;
    public bool Limit144FPS = true;

    private void Start()
    {
        ShowFPS = GameOptions.Instance.GetShowFPS();
        // Limit60FPS wins when both flags are set; with neither set, targetFrameRate is left
        // untouched.
        if (Limit60FPS)
        {
            Application.targetFrameRate = 60;
        }
        else if(Limit144FPS)
        {
            Application.targetFrameRate = 144;

        }
    }

    void Update()
    {
        // Each frame moves the average 10% toward the latest unscaled frame time, so slow motion
        // doesn't skew it.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    public void ToggleFPS()
    {
        ShowFPS = !ShowFPS;
        GameOptions.Instance.SetShowFPS(ShowFPS);
    }

    void OnGUI()
    {
        if (ShowFPS)
        {
            int w = Screen.width, h = Screen.height;
            GUIStyle style = new GUIStyle();

            // Sizes scale with screen height: at 1080 pixels the rect is 21 high and the font size
            // is 14.
            Rect rect = new Rect(0, 0, w, h * 2 / 100);
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = h * 2 / 150;
            style.normal.textColor = Color.green;
            float fps = 1.0f / deltaTime;
            string text = fps.ToString("0");

            if (fps < 59)
            {
                style.normal.textColor = Color.red;
            }
            GUI.Label(rect, text, style);
        }
    }
}
