/*
 * Singleton that holds the ending scene UI: mom and kid speech bubbles with localized text, the
 * kid bubble's Spine animation, the end text and the stats screen.
 */
using UnityEngine;
using I2.Loc;
using Spine.Unity;
using Com.LuisPedroFonseca.ProCamera2D;
public class EndingCanvasUI : MonoBehaviour
{
    public static EndingCanvasUI Instance;

    [SerializeField] private GameObject kidBubble;
    [SerializeField] private GameObject momBubble;
    [SerializeField] private Localize kidText;
    [SerializeField] private Localize momText;
    [SerializeField] private SkeletonGraphic kidBubbleAnimation;
    [SerializeField] private GameObject endingStatsScreen;
    [SerializeField] private GameObject theEndText;

    private void Awake()
    {
        // The first instance claims the static reference, and any later one destroys its own
        // GameObject at once.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    public void ShowDialog(IntroDialogComponent dialog)
    {
        // The momComment flag picks which bubble gets the text key, and the other bubble is
        // hidden, so only one shows at a time.
        if (dialog.momComment)
        {
            momText.SetTerm(dialog.textKey);
            kidBubble.SetActive(false);
            momBubble.SetActive(true);
        }
        else
        {
            kidText.SetTerm(dialog.textKey);
            momBubble.SetActive(false);
            kidBubble.SetActive(true);
        }
    }

    public void SetKidAnimation(string animationName)
    {
        // Loops the animation on track 0, replacing what played there.
        kidBubbleAnimation.AnimationState.SetAnimation(0, animationName, true);
    }

    public void ActivateKidBubble(bool isActive)
    {
        kidBubble.SetActive(isActive);
    }

    public void ActivateMomBubble(bool isActive)
    {
        momBubble.SetActive(isActive);
    }

    public void ShowEndingStatsScreen(bool show)
    {
        endingStatsScreen.SetActive(show);

        if (show)
        {
            // The achievement fires each time the screen is shown, never on hide.
            GamePlatformHandler.Instance.TriggerAchievement("ACH_COMPLETE_ALL_CHAPTERS");
        }
    }

    public void ShowTheEnd(bool show)
    {
        theEndText.SetActive(show);
    }
}
