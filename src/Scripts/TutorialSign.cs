/*
 * Sign that opens a tutorial through TutorialHandler when the player stands in its trigger, is
 * running or idle, and presses Interact; the button prompt is shown only while the player is
 * inside.
 */
using UnityEngine;

public class TutorialSign : MonoBehaviour
{
    [SerializeField] private int tutorialIndex;
    [SerializeField] private bool isSkillTutorial;
    [SerializeField] private bool isDemoTutorial;
    [SerializeField] private GameObject buttonSprite;
    private bool playerOnTrigger;

    private void Start()
    {
        buttonSprite.SetActive(false);
    }

    void Update()
    {
        if (playerOnTrigger)
        {
            // Any other player state ignores the Interact press.
            if (Player.Instance.IsPlayerState(Player.PlayerState.RUN) || Player.Instance.IsPlayerState(Player.PlayerState.IDLE))
            {
                if (InputController.Instance.GetPlayerInput().GetButtonDown("Interact"))
                {
                    // isSkillTutorial wins if both flags are set; with neither, the general list
                    // is used, and the handler ignores the request if a tutorial is already open
                    // or the index is out of range.
                    if (isSkillTutorial)
                    {
                        TutorialHandler.Instance.ShowSkillTutorial(tutorialIndex);
                    }
                    else if (isDemoTutorial)
                    {
                        TutorialHandler.Instance.ShowDemoTutorial(tutorialIndex);
                    }
                    else
                    {
                        TutorialHandler.Instance.ShowTutorial(tutorialIndex);
                    }
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            buttonSprite.SetActive(true);
            playerOnTrigger = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            buttonSprite.SetActive(false);
            playerOnTrigger = false;
        }
    }
}
