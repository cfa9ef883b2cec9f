/*
 * Door for the intro level whose IntroSock children must all be collected before the kid can use
 * it. Once they are, it shows its button sprite and, when the kid enters, arms the kid's door flag
 * with the spawn point.
 */
using UnityEngine;

public class IntroDoor : MonoBehaviour
{
    [SerializeField]
    private Transform spawnPos;
    [SerializeField]
    private GameObject buttonSprite;

    private IntroSock[] socksToCollect;

    private void Start ()
    {
        socksToCollect = GetComponentsInChildren<IntroSock>();
        CheckToEnableButton();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Kid"))
        {
            if (CheckIfAllSocksCollected())
            {
                Kid.Instance.SetOnDoor(true, spawnPos.position);
            }
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Kid"))
        {
            Kid.Instance.SetOnDoor(false, spawnPos.position);
        }
    }

    private bool CheckIfAllSocksCollected()
    {
        // With no sock children the loop finds nothing and returns true, so the door is open from
        // the start.
        foreach (IntroSock sock in socksToCollect)
        {
            if (!sock.IsCollected())
            {
                return false;
            }
        }
        return true;
    }

    public void CheckToEnableButton ()
    {
        if (CheckIfAllSocksCollected())
        {
            buttonSprite.SetActive(true);
            return;
        }
        buttonSprite.SetActive(false);
    }
}
