/*
 * Shows a spinning hazard only in its own room. Entering the room activates it and restarts the
 * spin, or the idle clip when useTrigger is set, and the idle clip plays until StartMoving is
 * called.
 */
using UnityEngine;

public class RotatingSpikeball : MonoBehaviour, IActiveObject
{
    [SerializeField]
    private bool useTrigger;

    private string roomID;
    private Animator animator;
    private string animationName;

    // Use this for initialization
    void Start()
    {
        animator = GetComponent<Animator>();

        // Assumes layer 0 is already playing a clip at Start; an empty clip list here throws.
        animationName = animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
        roomID = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
    }

    public void StartMoving()
    {
        PlayAnimation("SpinningSaw_round");
    }

    private void PlayAnimation(string animationName)
    {
        // Layer -1 plays the first state with this name, and time 0 restarts it from the
        // beginning.
        animator.Play(animationName,-1, 0);
    }

    public void Show(string roomID)
    {
        if (this.roomID == roomID)
        {
            gameObject.SetActive(true);

            if (!useTrigger)
            {
                StartMoving();
            }
            else
            {
                PlayAnimation("SpinningSaw_idle");
            }
        }
    }

    public void Hide(string roomID)
    {
        if (this.roomID != roomID)
        {
            gameObject.SetActive(false);
        }
    }

    public void RestartToStartPosition()
    {

    }
}
