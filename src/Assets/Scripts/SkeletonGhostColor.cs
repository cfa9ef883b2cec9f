/*
 * Sets the SkeletonGhost trail color from serialized per-chapter color arrays.
 */
using Spine.Unity.Examples;
using UnityEngine;

public class SkeletonGhostColor : MonoBehaviour
{
    [SerializeField] Color [] chapterColors;
    [SerializeField] Color [] darkChapterColors;

    SkeletonGhost skeletonGhost;

    // Start is called before the first frame update
    void Start()
    {
        skeletonGhost = GetComponent<SkeletonGhost>();
    }

    /// <summary>
    /// Uses the story palette for the current chapter, whatever the game mode.
    /// </summary>
    public void SetColor() {
        skeletonGhost.color = chapterColors[GameManager.Instance.GetCurrentChapterIndex()];
    }

    public void SetColor(int chapterIndex) {
        // In any mode other than STORY or DARKWORLD the color is left unchanged. The index must
        // fall within the chosen array.
        if(GameManager.Instance.IsGameMode(GameManager.GameMode.STORY)) {
            skeletonGhost.color = chapterColors[chapterIndex];
        }
        else if(GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD)) {
            skeletonGhost.color = darkChapterColors[chapterIndex];
        }
    }
}
