/*
 * Collectible sock belonging to the IntroDoor above it. While the kid overlaps it, it offers
 * itself for collection and shows its button prompt.
 */
using UnityEngine;

public class IntroSock : MonoBehaviour
{
    [SerializeField]
    private GameObject buttonSprite;

    private bool isCollected;
    private IntroDoor introDoor;

    void Start()
    {
        buttonSprite.SetActive(false);
        introDoor = GetComponentInParent<IntroDoor>();
    }

    /// <summary>
    /// Deactivates the sock, marks it collected, then asks the door to recheck whether its button
    /// should show.
    /// </summary>
    public void Collect()
    {
        gameObject.SetActive(false);
        isCollected = true;
        introDoor.CheckToEnableButton();
    }

    public bool IsCollected()
    {
        return isCollected;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Kid"))
        {
            Kid.Instance.SetCanCollect(true, this);
            buttonSprite.SetActive(true);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Kid"))
        {
            Kid.Instance.SetCanCollect(false, this);
            buttonSprite.SetActive(false);
        }
    }
}
