using UnityEngine;
using UnityEngine.Events;

public class CinematicSpecialAction : MonoBehaviour
{
    public UnityEvent Action;
    [SerializeField]
    int textIndex;
    BubbleTextTrigger bubbleTextTrigger;

    bool triggered;
    // Start is called before the first frame update
    void Start()
    {
        bubbleTextTrigger = GetComponent<BubbleTextTrigger>();
        triggered = false;
    }

    // Update is called once per frame
    void Update()
    {
        // triggered makes Action fire only once: on the first frame the bubble text is active and
        // showing textIndex.
        if (!triggered)
        {
            if (bubbleTextTrigger.IsActive() && PopUpHandler.Instance.CurrentTextIndex() == textIndex)
            {
                triggered = true;
                Action.Invoke();
            }
        }
    }
}
