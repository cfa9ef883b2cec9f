/*
 * When the player enters this trigger, sets the screen smoke color and recolors the player's ghost
 * trail through SkeletonGhostColor.
 */
using UnityEngine;

public class SmokeColorChanger : MonoBehaviour
{
    [SerializeField] Color smokeColor;
    [SerializeField] int ghostColorIndex;

    string levelIndex;

    void Start()
    {
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            ScreenEffectController.Instance.SetSmokeEffect(smokeColor);
            // The index picks from the story or dark palette, depending on the game mode.
            Player.Instance.GetComponentInChildren<SkeletonGhostColor>().SetColor(ghostColorIndex);
        }

    }
}
